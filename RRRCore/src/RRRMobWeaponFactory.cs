using fastJSON;
using UnityEngine;

namespace RRRCore
{
    /// <summary>
    /// Gives each mob its own tuned clones of the weapons it carries.
    /// </summary>
    public static class RRRMobWeaponFactory
    {
        /// <summary>
        /// The owner's clone of the weapon for these settings: each combination of owner, weapon
        /// and settings is cloned once and reused after that.
        /// </summary>
        public static GameObject Get(GameObject owner, string weaponName, bool isNpc, prefabs._0_2_0.RRRMobDataUtil.DamageTypes dtOverride, float? totalOverride, string animationName, string projectileName, float? attackInterval)
        {
            string newName = MakeName(owner.name + "_" + weaponName, dtOverride, totalOverride, animationName, projectileName, attackInterval);
            bool isRepeat = false;
            GameObject prefab = RRRLateLoadPrefabs.CloneRepeatable(ref isRepeat, weaponName, newName, regZns:true, regOdb:true);
            if (isRepeat || prefab == null)
            {
                return prefab;
            }

            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            Retune(shared, dtOverride, totalOverride);
            if (Util.NonEmpty(animationName))
            {
                shared.m_attack.m_attackAnimation = animationName;
            }
            if (attackInterval.HasValue)
            {
                shared.m_aiAttackInterval = attackInterval.Value;
            }
            RRRMobItem.SetupSpell(shared, projectileName);

            return prefab;
        }

        /// <summary>
        /// The owner's clone of the Player's unarmed weapon, its shared name set to the clone's.
        /// </summary>
        public static GameObject GetNpcUnarmed(string ownerName, prefabs._0_2_0.RRRMobDataUtil.DamageTypes dtOverride, float? totalOverride)
        {
            string newName = MakeName(ownerName + "_Unarmed", dtOverride, totalOverride);
            bool isRepeat = false;
            GameObject prefab = RRRLateLoadPrefabs.CloneRepeatable(ref isRepeat, ZNetScene.instance.GetPrefab("Player").GetComponent<Player>().m_unarmedWeapon.gameObject, newName, regZns:true, regOdb:true);
            if (isRepeat)
            {
                return prefab;
            }

            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_name = newName;
            Retune(shared, dtOverride, totalOverride);

            return prefab;
        }

        private static void Retune(ItemDrop.ItemData.SharedData shared, prefabs._0_2_0.RRRMobDataUtil.DamageTypes dtOverride, float? totalOverride)
        {
            dtOverride?.Apply(ref shared.m_damages);
            if (totalOverride.HasValue)
            {
                Util.RetuneDamage(ref shared.m_damages, totalOverride.Value, 0, 0);
            }
        }

        /// <summary>
        /// The base name plus a stable hash of the settings, e.g. "RRRM_Ulf_Sword_1A2B3C4D".
        /// </summary>
        private static string MakeName(string baseName, params object[] settings)
        {
            string key = JSON.ToNiceJSON(settings, Util.JsonParameters);
            return baseName + "_" + key.GetStableHashCode().ToString("X8");
        }
    }
}
