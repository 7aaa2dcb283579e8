/*
 * Gathers custom mob definitions as JSON text, parses them into a shared list of RRRMobData, and
 * writes existing prefabs out as JSON files. LoadLocal raises LoadLocalJson so that subscribers
 * can queue text with Add. It then parses the queue into CustomMobs and empties the queue.
 * Serialize and Deserialize turn the same list into strings and back, which lets it travel from
 * host to client. GetMobData and MakePrefabs read the list afterwards. Exports run only on a host
 * that is not dedicated, and they write into the BepInEx config folder.
 */
using BepInEx;
using fastJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace RRRCore
{
    public static class RRRCustomMobs
    {
        /// <summary>
        /// JSON waiting to be parsed; emptied at the end of each LoadLocal.
        /// </summary>
        private static List<string> LocalJsons = new List<string>();
        /// <summary>
        /// Parsed mobs; each Deserialize call replaces the whole contents.
        /// </summary>
        private static List<prefabs._0_2_0.RRRMobData> CustomMobs = new List<prefabs._0_2_0.RRRMobData>();

        public delegate void LoadLocalJsonDelegate();
        /// <summary>
        /// Raised at the start of LoadLocal, so handlers can call Add just before parsing happens.
        /// </summary>
        public static event LoadLocalJsonDelegate LoadLocalJson;

        public static void Add(string customMobJson)
        {
            LocalJsons.Add(customMobJson);
        }

        /// <summary>
        /// Linear scan that returns the first entry whose sNewPrefabName matches exactly; if none
        /// matches, it logs a warning and returns null.
        /// </summary>
        internal static prefabs._0_2_0.RRRMobData GetMobData(string cloneName)
        {
            foreach(prefabs._0_2_0.RRRMobData mob in CustomMobs)
            {
                if (cloneName == mob.sNewPrefabName)
                {
                    return mob;
                }
            }

            Plugin.log.LogWarning("Failed to find MobData for clone " + cloneName + ". This is highly unusual!");
            return null;
        }

        internal static void MakePrefabs()
        {
            foreach (prefabs._0_2_0.RRRMobData mob in CustomMobs)
            {
                mob.Make();
            }
        }

        public static List<string> Serialize()
        {
            // Each mob becomes its own JSON string, so the output order follows CustomMobs.
            return CustomMobs.Select(c => JSON.ToNiceJSON(c, Util.JsonParameters)).ToList();
        }

        public static void Deserialize(List<string> serializedMobs)
        {
            // Cleared first, so earlier data is dropped even when every string fails to parse.
            CustomMobs.Clear();
            foreach (string mobJson in serializedMobs)
            {
                // Each entry is parsed separately, so one broken JSON is logged and skipped while
                // the rest still load.
                try
                {
                    CustomMobs.Add(JSON.ToObject<prefabs._0_2_0.RRRMobData>(mobJson, Util.JsonParameters));
                }
                catch (Exception ex)
                {
                    LogDeserializationError(mobJson, ex.Message);
                }
            }
        }

        public static void LoadLocal()
        {
            LoadLocalJson?.Invoke();

            Deserialize(LocalJsons);
			// Without clearing, text queued for one load would be parsed again and duplicated on
			// the next LoadLocal.
			LocalJsons.Clear();
        }

        public static void DoExports()
        {
            // Proceeds only on a host that also runs a local game; dedicated servers and clients
            // return.
            if (ZNet.instance.IsServer() == false || ZNet.instance.IsDedicated() == true)
                return;

            if (Util.DoesPluginExist("com.britera.rrrnpcs"))
            {
                DoNpcExports();
            }
            if (Util.DoesPluginExist("com.britera.rrrmonsters"))
            {
                DoMonsterExports();
            }
        }

        private static void DoNpcExports()
        {
            if (ZNet.instance.IsServer() == false || ZNet.instance.IsDedicated() == true)
                return;

			// Export example prefab
			ExportToFile(ZNetScene.instance.GetPrefab("RRR_NPC"), "Example", isNpc: true);

            // Export Legacy Name-Deprecated prefabs
            foreach (string baseName in RRRNpcs.Plugin.Config_ConvertOldCustomCfgs)
            {
                // The prefab is taken out of the late-load set; a null result is skipped.
                GameObject prefab = RRRLateLoadPrefabs.Remove(baseName);
                if (Util.IsNotNull(prefab))
                {
					string prefabName = prefab.name;
					// Only names with the RRRN_ prefix are exported, and the prefix is stripped:
					// RRRN_Guard becomes rrrnpcs.custom.Guard.json.
					if (prefabName.StartsWith("RRRN_"))
					{
						// Export
						ExportToFile(prefab, prefabName.Substring("RRRN_".Length), true);
						
						// Remove Prefab
						ZNetScene.instance.m_prefabs.Remove(prefab);
						// Removed from both the ZNetScene list and name-hash map and from both
						// ObjectDB stores, so lookups by name stop finding it.
						ZNetScene.instance.m_namedPrefabs.Remove(prefab.name.GetStableHashCode());
						ObjectDB.instance.m_items.Remove(prefab);
						ObjectDB.instance.m_itemByHash.Remove(prefab.name.GetStableHashCode());
					}
                }
            }
			
			RRRNpcs.Plugin.Config_ConvertOldCustomCfgs = null;
        }

        private static void DoMonsterExports()
        {
            if (ZNet.instance.IsServer() == false || ZNet.instance.IsDedicated() == true)
                return;

            // The config is a comma list; " Troll, ,Boar" yields Troll and Boar, with blank
            // entries dropped.
            var exportNames = RRRMonsters.Configs.Config_ExportExistingPrefabs.Value.Split(',').Select(s => s.Trim()).Where(s => !s.IsNullOrWhiteSpace()).ToList();

            foreach (string baseName in exportNames)
            {
                GameObject prefab = ZNetScene.instance.GetPrefab(baseName);
                if (Util.IsNotNull(prefab))
                {
                    ExportToFile(prefab, "Exported" + baseName, isNpc:false);
                }
            }

            // Emptying the setting stops the same exports from being written again on the next
            // run.
            RRRMonsters.Configs.Config_ExportExistingPrefabs.Value = "";
        }

        private static void ExportToFile(GameObject prefab, string newName, bool isNpc = false)
        {
			if (ZNet.instance.IsServer() == false || ZNet.instance.IsDedicated() == true)
				return;
			
			var toExport = prefabs._0_2_0.RRRMobData.Convert(prefab);
			// NPC exports name the shared RRR_NPC base as their source; other exports name the
			// prefab itself.
			toExport.sOriginalPrefabName = isNpc ? "RRR_NPC" : prefab.name;
			toExport.sNewPrefabName = newName;
			
			// For example, a monster export named ExportedTroll is written as
			// rrrmonsters.custom.ExportedTroll.json.
			string fileName = (isNpc ? "rrrnpcs" : "rrrmonsters") + ".custom." + newName + ".json";
			File.WriteAllText(Path.Combine(Paths.ConfigPath, fileName), JSON.ToNiceJSON(toExport, Util.JsonParameters));
        }

        private static void LogDeserializationError(string mobJson, string exceptionMessage)
        {
            Plugin.log.LogError("--------------------------------------------------------------");
            Plugin.log.LogError("Invalid custom prefab JSON. First 2 lines of broken file:");
            using (StringReader reader = new StringReader(mobJson))
            {
                // The first line is skipped, and the second and third lines are logged.
                reader.ReadLine();
                Plugin.log.LogError(reader.ReadLine());
                Plugin.log.LogError(reader.ReadLine());
            }
            Plugin.log.LogError("--------------------------------------------------------------");
            Plugin.log.LogError("If given, number points to exact character index of error:");
            using (StringReader reader = new StringReader(exceptionMessage))
            {
                // Only the first line of the exception message is logged.
                Plugin.log.LogError("    " + reader.ReadLine());
            }
            Plugin.log.LogError("--------------------------------------------------------------");
        }
    }
}
