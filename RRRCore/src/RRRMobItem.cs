/*
 * Makes weapon clones for each owner with retuned damage, and reuses a clone when one of the same
 * name already exists. Get clones a named weapon, and GetNpcUnarmed clones the Player prefab's
 * unarmed weapon. RRRLateLoadPrefabs.CloneRepeatable registers both kinds in ZNetScene and
 * ObjectDB. SetupSpell turns an item into a projectile caster when a projectile name is given.
 */
using System;
using UnityEngine;

namespace RRRCore
{
    public static class RRRMobItem
    {
        private static string MakeName(string ownerName, string weaponName, string ownerWeaponId)
        {
            // For example, ("Troll", "Club", "2") gives "Troll_Club_2".
            return ownerName + "_" + weaponName + "_" + ownerWeaponId;
        }

        public static GameObject Get(string ownerName, string weaponName, int ownerWeaponId, float damage, string projectileName = null)
        {
            string newName = MakeName(ownerName, weaponName, ownerWeaponId.ToString());
            bool isRepeat = false;
            GameObject prefab = RRRLateLoadPrefabs.CloneRepeatable(ref isRepeat, weaponName, newName, regZns:true, regOdb:true);
            // A repeat returns the existing clone untouched. Because damage is not part of the
            // name, the first call's damage and projectile settings are kept.
            if (isRepeat)
            {
                return prefab;
            }

            ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                // Thrown when the cloned weapon has no ItemDrop component.
                throw new NullReferenceException("No ItemDrop component in prefab: " + weaponName);
            }

            ItemDrop.ItemData.SharedData shared = itemDrop.m_itemData.m_shared;
            Util.RetuneDamage(ref shared.m_damages, damage, 0, 0);

            SetupSpell(shared, projectileName);

            return prefab;
        }

        public static GameObject GetNpcUnarmed(float damage)
        {
            // The damage is part of the name, so each distinct damage gets its own clone: a damage
            // of 12 gives RRR_NPC_Unarmed_D12.
            string newName = MakeName("RRR_NPC", "Unarmed", string.Format("D{0}", damage));
            bool isRepeat = false;
            GameObject prefab = RRRLateLoadPrefabs.CloneRepeatable(ref isRepeat, ZNetScene.instance.GetPrefab("Player").GetComponent<Player>().m_unarmedWeapon.gameObject, newName, regZns:true, regOdb:true);
            if (isRepeat)
            {
                return prefab;
            }

            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;

            // The item's display name is set to the clone name.
            shared.m_name = newName;
            Util.RetuneDamage(ref shared.m_damages, damage, 0, 0);

            return prefab;
        }

        /// <summary>
        /// Shared with RRRMobWeaponFactory, so every projectile weapon is set up the same way.
        /// </summary>
        internal static void SetupSpell(ItemDrop.ItemData.SharedData shared, string projectileName)
        {
            // Only runs when a projectile name is given; otherwise the item is left unchanged.
            if (Util.NonEmpty(projectileName))
            {
                // Setup as a spell instead of a weapon.
                shared.m_ammoType = "";
                shared.m_aiAttackRange = 25;
                shared.m_aiAttackRangeMin = 0;
                shared.m_aiAttackMaxAngle = 10;
                shared.m_holdDurationMin = 0;
                shared.m_holdStaminaDrain = 20;
                shared.m_holdAnimationState = "";
                shared.m_attackForce = 15f;

                shared.m_damagesPerLevel.Modify(0);

                shared.m_attack.m_speedFactor = 0;
                shared.m_attack.m_speedFactorRotation = 0.5f;
                shared.m_attack.m_attackStartNoise = 20f;
                shared.m_attack.m_attackHitNoise = 30f;

                shared.m_attack.m_projectileVel = 30f;
                shared.m_attack.m_projectileVelMin = 2f;
                shared.m_attack.m_projectileAccuracy = 2f;

                // The projectile prefab is looked up by name in ZNetScene.
                shared.m_attack.m_attackProjectile = ZNetScene.instance.GetPrefab(projectileName);
            }
        }
    }
}
