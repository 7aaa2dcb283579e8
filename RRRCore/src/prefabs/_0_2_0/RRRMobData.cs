using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    /// <summary>
    /// One custom mob: the prefab it is cloned from, its new name, and the categories applied to
    /// the clone. A category left null leaves that part of the original as it is.
    /// </summary>
    public class RRRMobData
    {
        public string sOriginalPrefabName;
        public string sNewPrefabName;

        public RRRCfgCharacter Category_Character;
        public RRRCfgBaseAI Category_BaseAI;
        public RRRCfgHumanoid Category_Humanoid;
        public RRRCfgCharacterDrop Category_CharacterDrop;
        public RRRCfgSpecial Category_Special;

        /// <summary>
        /// Clones the original as "RRRN_" (an NPC, cloned from "RRR_NPC") or "RRRM_" plus the new
        /// name, and applies each category; the first that fails leaves the mob out.
        /// </summary>
        internal void Make()
        {
            bool isNpc = sOriginalPrefabName == "RRR_NPC";
            string fullPrefabName = (isNpc ? "RRRN_" : "RRRM_") + sNewPrefabName;

            GameObject clone = RRRLateLoadPrefabs.Clone(sOriginalPrefabName, fullPrefabName);
            if (clone == null) return;

            if (Category_Character != null && !RRRCfgCharacter.MakeCharacter(clone, Category_Character)) return;
            if (Category_BaseAI != null && !RRRCfgBaseAI.MakeBaseAI(clone, Category_BaseAI)) return;
            if (Category_Humanoid != null && !RRRCfgHumanoid.MakeHumanoid(clone, isNpc, Category_Humanoid)) return;
            if (Category_CharacterDrop != null && !RRRCfgCharacterDrop.MakeCharacterDrop(clone, Category_CharacterDrop)) return;

            RRRMobCustomization customization = clone.GetComponent<RRRMobCustomization>();
            if (customization == null)
            {
                customization = clone.AddComponent<RRRMobCustomization>();
            }
            customization.MobDataNewPrefabName = sNewPrefabName;
            customization.FullPrefabName = fullPrefabName;
        }

        /// <summary>
        /// Reads a vanilla / modded prefab back into mob data.
        /// </summary>
        internal static RRRMobData Convert(GameObject prefab)
        {
            RRRMobData output = new RRRMobData();
            RRRCfgCharacter.ConvertCharacter(prefab, output);
            RRRCfgBaseAI.ConvertBaseAI(prefab, output);
            RRRCfgHumanoid.ConvertHumanoid(prefab, output);
            RRRCfgCharacterDrop.ConvertCharacterDrop(prefab, output);
            return output;
        }

        /// <summary>
        /// Logs why a mob could not be made and drops its clone, so it is never registered.
        /// </summary>
        internal static void FailMake(string message, string cloneName)
        {
            Plugin.log.LogError(message);
            GameObject clone = RRRLateLoadPrefabs.Remove(cloneName);
            if (clone != null)
            {
                Object.Destroy(clone);
            }
        }
    }
}
