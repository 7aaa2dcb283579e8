// Stand-in for the RRRNpcs plug-in, which RRRCore reads: the legacy NPC prefab names it hands
// over for conversion (set by the host).
using System.Collections.Generic;
using BepInEx;

namespace RRRNpcs
{
    [BepInPlugin("com.britera.rrrnpcs", "RRRNpcs", "0.2.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static List<string> Config_ConvertOldCustomCfgs;

        /// <summary>
        /// Starts with no legacy names to hand over.
        /// </summary>
        private void Awake()
        {
            Config_ConvertOldCustomCfgs = new List<string>();
        }
    }
}
