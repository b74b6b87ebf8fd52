/*
 * A settings record for media search. The constructor gives it disabled defaults and fallback
 * values that hold until a caller overwrites them, while SearchBaseUrl, VideoBaseUrl, ApiKey, Key,
 * Query and ChannelId_1 stay null.
 */
using Newtonsoft.Json.Linq;

namespace ElneRen.Entities
{
    public class MediaEvent
    {
        public MediaEvent()
        {
            IsEnabled = false;
            UseClient = false;
            ThumbnailSizeWidth = 128;
            ThumbnailSizeHeight = 128;
            ThumbnailsType = "default";
            SearchTimeOffset=20;
            SearchOrderBy = "relevance";
            MaxVideo = 3;
            VideoLenght = "short";
            // The default SearchForGoal is a semicolon-separated list of six tokens, MaxVideo
            // defaults to 3 and thumbnails default to 128 by 128.
            SearchForGoal = "teamhome;teamaway;goal;playername;goalhome;goalaway";
        }

        public bool IsEnabled { get; set; }
        public string Key { get; set; }
        public bool UseClient { get; set; }
        public string SearchBaseUrl { get; set; }
        public string VideoBaseUrl { get; set; }
        public string ApiKey { get; set; }
        public string ThumbnailsType { get; set; }
        public int ThumbnailSizeWidth { get; set; }
        public int ThumbnailSizeHeight { get; set; }
        public int SearchTimeOffset { get; set; }
        public string SearchOrderBy { get; set; }
        public int MaxVideo { get; set; }
        public string VideoLenght { get; set; }
        public string Query { get; set; }
        public string ChannelId_1 { get; set; }
        public string SearchForGoal { get; set; }
    }
}
