/*
 * Holds the plugin's stored options; install writes SerialNumber, showDebugInfo and Version, and
 * UpdateAsync reads Version to decide whether to update.
 */
using Nop.Core.Configuration;
using System;

namespace MelveVo.Plugin.Misc.MetaTagManager
{
    public class MetaTagManagerSettings : ISettings
    {
        public bool Enabled
        {
            get;set;
        }

        public int Version
        {
            get; set;
        }

        public bool showDebugInfo 
        { 
            get; set; 
        }

        public string SerialNumber
        {
            get; set;
        }
    }
}
