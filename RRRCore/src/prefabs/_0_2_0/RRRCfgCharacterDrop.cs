/*
 * Copies loot settings between a config object and a prefab's CharacterDrop component, in both
 * directions. MakeCharacterDrop turns each configured drop into a game drop and appends it to the
 * clone, and ConvertCharacterDrop reads a prefab's drops back into config form.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    public class RRRCfgCharacterDrop
    {
        public List<RRRMobDataUtil.Drop> drDrops = new List<RRRMobDataUtil.Drop>() { new RRRMobDataUtil.Drop(), new RRRMobDataUtil.Drop() };
        public bool bReplaceOriginalDrops;

        internal static bool MakeCharacterDrop(GameObject clone, RRRCfgCharacterDrop cD)
        {
            CharacterDrop charDrop = clone.GetComponent<CharacterDrop>();
            if (charDrop == null) { RRRMobData.FailMake("No CharacterDrop component in '" + clone.name + "'.", clone.name); return false; }

            // Clearing happens before the append, so with the flag off the prefab's own drops stay
            // and the configured ones are added after them.
            if (cD.bReplaceOriginalDrops) { charDrop.m_drops.Clear(); }

            charDrop.m_drops.AddRange(cD.drDrops.Select((RRRMobDataUtil.Drop drop) => { return drop.Make(); }));
            
            return true;
        }

        internal static void ConvertCharacterDrop(GameObject prefab, RRRMobData output)
        {
            CharacterDrop charDrop = prefab.GetComponent<CharacterDrop>();
            if (Util.IsNotNull(charDrop))
            {
                output.Category_CharacterDrop = new RRRCfgCharacterDrop();
                RRRCfgCharacterDrop cfg = output.Category_CharacterDrop;

                // Set to true because drDrops now holds the prefab's full drop list, so applying
                // it again replaces the drops instead of doubling them.
                cfg.bReplaceOriginalDrops = true;
                cfg.drDrops = charDrop.m_drops.Select(RRRMobDataUtil.Drop.Unmake).ToList();
            }
        }

        // Replacing "bReplaceOriginalDrops" with "false" allows loot to be added "on top" of existing loot
    }
}
