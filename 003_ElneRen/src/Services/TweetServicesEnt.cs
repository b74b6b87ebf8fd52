/*
 * Holds a page name, an ordering and a tweet limit. Unset values stay null or zero.
 */
namespace ElneRen.Services
{
    public class TweetServicesEnt
    {
        public string PageName { get; set; }
        public string OrderBy { get; set; }
        public int MaxTweets { get; set; }
    }
}
