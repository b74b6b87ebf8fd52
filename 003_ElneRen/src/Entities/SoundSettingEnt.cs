/*
 * Holds live-sound settings with constructor defaults (enabled, 60, 10 and 2). Load parses JSON
 * and updates Common.Global.SoundSettingEnt, which is this instance only when Load is called on
 * it.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ElneRen.Entities
{
    public class SoundSettingEnt
    {
        public SoundSettingEnt()
        {
            this.LiveSoundIsEnabled = true;
            this.NumberSecondsToWait = 60;
            this.DimensioneDownloadSound = 10;
            this.NumMinEsecuzioni = 2;
        }

        public void Load(string data)
        {
            JObject jsonObj = JObject.Parse(data);

            // A LiveSound object is required: without it liveSound is null, and the first indexer
            // call throws NullReferenceException.
            JToken liveSound = (JToken)jsonObj["LiveSound"];

            // Each absent key keeps the global's current value, so a LiveSound that holds only
            // isenabled changes just that flag. isenabled is compared after ToUpper, so "s" counts
            // as true.
            ElneRen.Common.Global.SoundSettingEnt.LiveSoundIsEnabled = liveSound["isenabled"] != null ? liveSound.Value<String>("isenabled").ToUpper() == "S" : ElneRen.Common.Global.SoundSettingEnt.LiveSoundIsEnabled;
            ElneRen.Common.Global.SoundSettingEnt.NumberSecondsToWait = liveSound["numbersecondstowait"] != null ? liveSound.Value<Int32>("numbersecondstowait") : ElneRen.Common.Global.SoundSettingEnt.NumberSecondsToWait;
            ElneRen.Common.Global.SoundSettingEnt.DimensioneDownloadSound = liveSound["dimensionedownloadsound"] != null ? liveSound.Value<Int32>("dimensionedownloadsound") : ElneRen.Common.Global.SoundSettingEnt.DimensioneDownloadSound;
            ElneRen.Common.Global.SoundSettingEnt.NumMinEsecuzioni = liveSound["numminesecuzioni"] != null ? liveSound.Value<Int32>("numminesecuzioni") : ElneRen.Common.Global.SoundSettingEnt.NumMinEsecuzioni;
        }

        public bool LiveSoundIsEnabled { get; set; }
        public int NumberSecondsToWait { get; set; }
        public int DimensioneDownloadSound { get; set; }
        public int NumMinEsecuzioni { get; set; }
    }
}
