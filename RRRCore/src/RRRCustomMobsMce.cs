/*
 * Wraps the custom mob list in the config enforcer's variable interface so a host can send it to
 * clients. AwakeMceSetup registers the mod with its received-callback and one shared instance. On
 * the host, SerializeForMce stores the serialized mob list in that instance. On clients, the
 * callback reads the stored list, deserializes it and builds the late prefabs.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using ModConfigEnforcer;

namespace RRRCore
{
    public class RRRCustomMobsMce : IConfigVariable
    {
        private List<string> Value;

        private static RRRCustomMobsMce Config_CustomMobs;

        #region IConfigVariable

        public string GetName() { return "RRRMceStringList"; }
        public bool LocalOnly() { return false; }

        public object GetValue() { return Value; }
        /// <summary>
        /// Casts directly, so a value that is not a List&lt;string&gt; throws.
        /// </summary>
        public void SetValue(object o) { Value = (List<string>)o; }
        public System.Type GetValueType() { return typeof(List<string>); }

        public void Serialize(ZPackage zpg)
        {
            ConfigManager.FillZPackage(zpg, Value);
        }

        public bool Deserialize(ZPackage zpg)
        {
            // Returns false without reading from the package.
            return false;
        }
        #endregion

        internal static void SerializeForMce()
        {
            Config_CustomMobs.SetValue(RRRCustomMobs.Serialize());
        }

        internal static void AwakeMceSetup(ConfigFile config)
        {
            ConfigManager.RegisterMod("RRRCore", config, OnMceConfigsReceived);
            
            Config_CustomMobs = new RRRCustomMobsMce();
            ConfigManager.RegisterModConfigVariable("RRRCore", Config_CustomMobs);
        }

        private static void OnMceConfigsReceived()
        {
            if (ZNet.instance.IsServer() == false)
            {
                // Only clients rebuild here; the host already loaded and built its mobs in
                // Plugin.LateLoad.
                RRRCustomMobs.Deserialize((List<string>)Config_CustomMobs.GetValue());
                RRRLateLoadPrefabs.Load();
            }
        }
    }
}
