/*
 * A component on custom mobs that changes each spawned instance according to its mob data. Awake
 * caches the Humanoid and MonsterAI and looks up RRRMobData by MobDataNewPrefabName. Start then
 * reads Category_Special to add taming, and possibly breeding, copied from the Wolf prefab. It
 * also strips sound effects from alert, idle, hit and death effect lists. The Legacy_ fields are
 * not read by this class.
 */
using BepInEx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RRRCore
{
    public class RRRMobCustomization : MonoBehaviour
    {
        private Humanoid humanoid;
        private MonsterAI monsterAI;

        /// <summary>
        /// Must already be set when Awake runs, because Awake uses it for the data lookup.
        /// </summary>
        public string MobDataNewPrefabName;
        public string FullPrefabName;
        private prefabs._0_2_0.RRRMobData mobData;

        public bool Legacy_IsTame;
        public bool Legacy_SfxNoAlert;
        public bool Legacy_SfxNoIdle;
        public bool Legacy_SfxNoHit;
        public bool Legacy_SfxNoDeath;
        public float? Legacy_Damage;
        public List<string> Legacy_DefaultItems;
        public List<string> Legacy_RandomWeapons;

        private void Awake()
        {
            humanoid = GetComponent<Humanoid>();
            monsterAI = GetComponent<MonsterAI>();
            // If no data is found, this is null and Start changes nothing.
            mobData = RRRCustomMobs.GetMobData(MobDataNewPrefabName);
        }

        private void Start()
        {
            if (Util.IsNotNull(mobData) && Util.IsNotNull(mobData.Category_Special))
            {
                // These flags are nullable, and a null value counts as false.
                if (mobData.Category_Special.bCanTame == true || mobData.Category_Special.bAlwaysTame == true)
                {
                    SetupTameable();
                }

                if (mobData.Category_Special.bSfxNoAlert == true)
                {
                    // Passed by ref, so the component's array field is replaced by the filtered
                    // copy.
                    RemoveSfx(ref monsterAI.m_alertedEffects.m_effectPrefabs);
                }
                if (mobData.Category_Special.bSfxNoIdle == true)
                {
                    RemoveSfx(ref monsterAI.m_idleSound.m_effectPrefabs);
                }
                if (mobData.Category_Special.bSfxNoHit == true)
                {
                    RemoveSfx(ref humanoid.m_hitEffects.m_effectPrefabs);
                }
                if (mobData.Category_Special.bSfxNoDeath == true)
                {
                    RemoveSfx(ref humanoid.m_deathEffects.m_effectPrefabs);
                }
            }
        }

        private void SetupTameable()
        {
            // Timings are copied from the Wolf prefab's Tameable.
            Tameable tameable = gameObject.AddComponent<Tameable>();

            GameObject wolfPrefab = ZNetScene.instance.GetPrefab("Wolf");
            Tameable wolfTameable = wolfPrefab.GetComponent<Tameable>();
            tameable.m_fedDuration = wolfTameable.m_fedDuration;
            tameable.m_tamingTime = wolfTameable.m_tamingTime;

            // Null counts as false, so the effects are copied unless the flag is explicitly true.
            bool noTame = mobData.Category_Special.bFxNoTame.GetValueOrDefault();
            if (noTame == false)
            {
                tameable.m_tamedEffect = wolfTameable.m_tamedEffect;
                tameable.m_sootheEffect = wolfTameable.m_sootheEffect;
                tameable.m_petEffect = wolfTameable.m_petEffect;
            }

            tameable.m_commandable = mobData.Category_Special.bCommandableWhenTame;

            if (mobData.Category_Special.bCanProcreateWhenTame == true)
            {
                Procreation procreation = gameObject.AddComponent<Procreation>();
                Procreation wolfProcreation = wolfPrefab.GetComponent<Procreation>();

                procreation.m_updateInterval = wolfProcreation.m_updateInterval;
                procreation.m_pregnancyChance = wolfProcreation.m_pregnancyChance;
                procreation.m_pregnancyDuration = wolfProcreation.m_pregnancyDuration;
                // The offspring is the prefab named FullPrefabName, so a tamed mob breeds its own
                // kind.
                procreation.m_offspring = ZNetScene.instance.GetPrefab(FullPrefabName);

                if (noTame == false)
                {
                    procreation.m_birthEffects = wolfProcreation.m_birthEffects;
                    procreation.m_loveEffects = wolfProcreation.m_loveEffects;
                }
            }

            if (mobData.Category_Special.bAlwaysTame == true)
            {
                // With bAlwaysTame the mob is tamed at once; bCanTame alone leaves it to be tamed
                // in play.
                tameable.Tame();
            }
        }

        private static void RemoveSfx(ref EffectList.EffectData[] data)
        {
            // Only entries whose prefab has a ZSFX component are removed, so visual effects
            // remain.
            data = data.Where(d => d.m_prefab.GetComponent<ZSFX>() == null).ToArray();
        }
    }
}
