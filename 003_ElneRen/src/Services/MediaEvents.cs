/*
 * Fills this dictionary from a JSON object in which each property value describes one media event.
 * Entries are keyed by each event's own Key field, not by the property name. Load empties the
 * dictionary first, then uses a fixed default for every field the JSON leaves out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRen.Services
{
    public class MediaEvents : Dictionary<string, MediaEvent>
    {
        public void Load(string data)
        {
            // The dictionary is cleared before parsing, so a parse error leaves it empty, and a
            // later error leaves it partly filled.
            this.Clear();
            JObject joResponse = JObject.Parse(data);

            foreach (JToken eventoObjToken in joResponse.Values())
            {
                JToken eventoObj = eventoObjToken;
                MediaEvent me = new MediaEvent();

                string enabled = (eventoObj["IsEnabled"] != null ? eventoObj["IsEnabled"].ToString() : "S");
                // True only for the exact text S. A missing key counts as S, so an event without
                // the key is enabled.
                me.IsEnabled = (enabled == "S");

                me.Key = (eventoObj["Key"] != null ? eventoObj["Key"].ToString() : "");

                string usaClient = (eventoObj["UseClient"] != null ? eventoObj["UseClient"].ToString() : "S");
                // False only for the exact text N. A value such as X therefore disables IsEnabled
                // above but still leaves UseClient true.
                me.UseClient = (usaClient == "N" ? false : true);

                me.SearchBaseUrl = (eventoObj["SearchBaseUrl"] != null ? eventoObj["SearchBaseUrl"].ToString() : "");
                me.VideoBaseUrl = (eventoObj["VideoBaseUrl"] != null ? eventoObj["VideoBaseUrl"].ToString() : "");
                me.ApiKey = (eventoObj["ApiKey"] != null ? eventoObj["ApiKey"].ToString() : "");
                me.ThumbnailsType = (eventoObj["ThumbnailsType"] != null ? eventoObj["ThumbnailsType"].ToString() : "standard");

                string thumbnailSize = (eventoObj["ThumbnailSize"] != null ? eventoObj["ThumbnailSize"].ToString() : "128x128");
                // The size is split on a lowercase x: "320x180" gives width 320 and height 180. A
                // value with no second part makes ElementAt(1) throw.
                me.ThumbnailSizeWidth = int.Parse(thumbnailSize.Split(new char[] { 'x' }, StringSplitOptions.RemoveEmptyEntries).ElementAt(0));
                me.ThumbnailSizeHeight = int.Parse(thumbnailSize.Split(new char[] { 'x' }, StringSplitOptions.RemoveEmptyEntries).ElementAt(1));

                // Uses int.Parse, so text that is not a number throws and stops the whole Load.
                // When the key is absent the offset is 20, and MaxVideo below is 3.
                me.SearchTimeOffset = (eventoObj["SearchTimeOffset"] != null ? int.Parse(eventoObj["SearchTimeOffset"].ToString()) : 20);
                me.SearchOrderBy = (eventoObj["SearchOrderBy"] != null ? eventoObj["SearchOrderBy"].ToString() : "relevance");
                me.MaxVideo = (eventoObj["MaxVideo"] != null ? int.Parse(eventoObj["MaxVideo"].ToString()) : 3);
                me.VideoLenght = (eventoObj["VideoLenght"] != null ? eventoObj["VideoLenght"].ToString() : "short");
                me.Query = (eventoObj["Query"] != null ? eventoObj["Query"].ToString() : "Calcio <team>");
                // The JSON key is ChannelId1, which differs from the property name. A fixed
                // channel id is used when the key is absent.
                me.ChannelId_1 = (eventoObj["ChannelId1"] != null ? eventoObj["ChannelId1"].ToString() : "UCBJeMCIeLQos7wacox4hmLQ");
                // The default is a semicolon-separated list of six names.
                me.SearchForGoal = (eventoObj["SearchForGoal"] != null ? eventoObj["SearchForGoal"].ToString() : "teamhome;teamaway;goal;playername;goalhome;goalaway");

                // Add throws on a repeated Key, and two events that both lack a Key share the
                // empty string. The throw stops Load, and the entries added so far stay.
                this.Add(me.Key, me);
            }
        }
    }
}
