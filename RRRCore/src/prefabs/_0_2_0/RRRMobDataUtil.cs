/*
 * Serializable pieces of mob data that convert to and from the game's own types. Drop builds a
 * CharacterDrop.Drop by looking its prefab up by name, and Unmake reads one back into names and
 * numbers. RandomSet wraps a list of item codes. DamageTypes lays the damage values that are set
 * over a weapon's HitData.DamageTypes and keeps the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    /// <summary>
    /// Small data types used inside the categories.
    /// </summary>
    public static class RRRMobDataUtil
    {
        /// <summary>
        /// One drop, its prefab given by name.
        /// </summary>
        public class Drop
        {
            /// <summary>
            /// With every field left at its default, a drop gives exactly one Coins, always, and
            /// scales with the mob's level.
            /// </summary>
            public string sPrefabName = "Coins";
            public int iAmountMin = 1;
            public int iAmountMax = 1;
            public float fChance = 1f;
            public bool bOnePerPlayer = false;
            public bool bLevelMultiplier = true;

            internal CharacterDrop.Drop Make()
            {
                return new CharacterDrop.Drop
                {
                    m_prefab = RRRLateLoadPrefabs.FindName(sPrefabName),
                    m_amountMin = iAmountMin,
                    m_amountMax = iAmountMax,
                    m_chance = fChance,
                    m_onePerPlayer = bOnePerPlayer,
                    m_levelMultiplier = bLevelMultiplier
                };
            }

            internal static Drop Unmake(CharacterDrop.Drop drop)
            {
                return new Drop
                {
                    sPrefabName = Util.IsNotNull(drop.m_prefab) ? drop.m_prefab.name : "",
                    iAmountMin = drop.m_amountMin,
                    iAmountMax = drop.m_amountMax,
                    fChance = drop.m_chance,
                    bOnePerPlayer = drop.m_onePerPlayer,
                    bLevelMultiplier = drop.m_levelMultiplier
                };
            }
        }

        /// <summary>
        /// Item codes of one random set.
        /// </summary>
        public class RandomSet
        {
            public List<string> aSetItems = new List<string>();

            internal static RandomSet Unmake(List<string> setItems)
            {
                // The initializer stores the given list itself, not a copy, so later changes to
                // either list show in both.
                return new RandomSet { aSetItems = setItems };
            }
        }

        /// <summary>
        /// One value per damage kind; a null keeps the weapon's own, so an empty set changes
        /// nothing.
        /// </summary>
        public class DamageTypes
        {
            public float? fDamage;
            public float? fBlunt;
            public float? fSlash;
            public float? fPierce;
            public float? fChop;
            public float? fPickaxe;
            public float? fFire;
            public float? fFrost;
            public float? fLightning;
            public float? fPoison;
            public float? fSpirit;

            internal void Apply(ref HitData.DamageTypes damages)
            {
                // Each ?? keeps the current field when its setting is null; for example, fSlash 30
                // with all else null turns a slash of 20 into 30 and leaves every other kind
                // alone.
                damages.m_damage = fDamage ?? damages.m_damage;
                damages.m_blunt = fBlunt ?? damages.m_blunt;
                damages.m_slash = fSlash ?? damages.m_slash;
                damages.m_pierce = fPierce ?? damages.m_pierce;
                // When RRRMobWeaponFactory.Retune also has a total override, Util.RetuneDamage
                // then overwrites chop and pickaxe with 0, so these two settings only last without
                // one.
                damages.m_chop = fChop ?? damages.m_chop;
                damages.m_pickaxe = fPickaxe ?? damages.m_pickaxe;
                damages.m_fire = fFire ?? damages.m_fire;
                damages.m_frost = fFrost ?? damages.m_frost;
                damages.m_lightning = fLightning ?? damages.m_lightning;
                damages.m_poison = fPoison ?? damages.m_poison;
                damages.m_spirit = fSpirit ?? damages.m_spirit;
            }
        }
    }
}
