/*
 * Contract to get an access token from a client key and secret, fetch tweets as a string, and
 * convert a JSON string, given a fonte, into a list of NotiziaEnt.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElneRen.Entities;
using Plugin.Settings;

namespace ElneRen.Services
{
    public interface ITwitterServices
    {
        string GetAccessToken(string clientKey, string clientSecret);
        Task<string> ElencoTweets(TweetServicesEnt tweetServicesEnt);
        List<NotiziaEnt> ElencoTweetsToList(string json, string fonte);
    }
}
