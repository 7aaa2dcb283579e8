/*
 * Builds the equipment a cloned humanoid mob carries from config, and reads a prefab's equipment
 * back into config form. MakeHumanoid sends each item list through ParseItemList, which resolves
 * text codes to prefabs, and then through ApplyAttackOverrides, which swaps items that have an
 * ItemDrop for weapons built by RRRMobWeaponFactory with the config's damage and projectile
 * settings and any per-item settings. An unknown item makes it return false at once, and arrays
 * assigned before that point stay on the clone. NPCs also get an unarmed weapon. ConvertHumanoid
 * works the other way: it stores item names and folds legacy customization values into the
 * override fields.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx;
using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    public class RRRCfgHumanoid
    {
        public string sAttackProjectileOverride = "";

        public RRRMobDataUtil.DamageTypes dtAttackDamageOverride;
        public float? fAttackDamageTotalOverride;

        public List<string> aDefaultItems = new List<string>();
        public List<string> aRandomWeapon = new List<string>();
        public List<string> aRandomArmor = new List<string>();
        public List<string> aRandomShield = new List<string>();
        public List<RRRMobDataUtil.RandomSet> aaRandomSets = new List<RRRMobDataUtil.RandomSet>() { new RRRMobDataUtil.RandomSet(), new RRRMobDataUtil.RandomSet() };

        // Make Function

        internal class ParseItemWrapper
        {
            /// <summary>
            /// Holds one parsed item code: the resolved prefab, plus the optional animation,
            /// projectile and attack interval written after it.
            /// </summary>
            public GameObject GameObject;
            public string AnimationName;
            public string ProjectileName;
            public float? AttackInterval;
            
            /// <summary>
            /// An attack interval that is blank or cannot be parsed as a float (with a decimal point,
            /// whatever the system's locale) stays null, with no error.
            /// </summary>
            public ParseItemWrapper(GameObject gameObject = null, string animationName = null, string projectileName = null, string attackInterval = null)
            {
                this.GameObject = gameObject;
                this.AnimationName = animationName;
                this.ProjectileName = projectileName;
                if (Utility.IsNullOrWhiteSpace(attackInterval)) return;

                if (float.TryParse(attackInterval, NumberStyles.Float, CultureInfo.InvariantCulture, out var interval))
                {
                    this.AttackInterval = interval;
                }
            }
        }

        /// <summary>
        /// A config list that fails Util.IsNotNull leaves the prefab's matching array as it was.
        /// Otherwise the list is parsed, overridden and assigned in a fixed order: default items,
        /// weapons, armor, shields, then sets.
        /// </summary>
        internal static bool MakeHumanoid(GameObject clone, bool isNpc, RRRCfgHumanoid cH)
        {
            Humanoid humanoid = clone.GetComponent<Humanoid>();
            if (humanoid == null) 
            { 
                RRRMobData.FailMake("No Humanoid component in '" + clone.name + "'.", clone.name); 
                return false; 
            }

            // 0.1.2
            if (Util.IsNotNull(cH.aDefaultItems))
            {
                // Blank codes come through parsing as null entries and become null slots in the
                // assigned array.
                if (!ParseItemList(clone, cH.aDefaultItems, out var items)) return false;
                var itemsOverriden = ApplyAttackOverrides(clone, cH, isNpc, items);
                humanoid.m_defaultItems = itemsOverriden.ToArray();
            }
            if (Util.IsNotNull(cH.aRandomWeapon))
            {
                if (!ParseItemList(clone, cH.aRandomWeapon, out var items)) return false;
                var itemsOverriden = ApplyAttackOverrides(clone, cH, isNpc, items);
                humanoid.m_randomWeapon = itemsOverriden.ToArray();
            }
            if (Util.IsNotNull(cH.aRandomArmor))
            {
                if (!ParseItemList(clone, cH.aRandomArmor, out var items)) return false;
                var itemsOverriden = ApplyAttackOverrides(clone, cH, isNpc, items);
                humanoid.m_randomArmor = itemsOverriden.ToArray();
            }
            if (Util.IsNotNull(cH.aRandomShield))
            {
                if (!ParseItemList(clone, cH.aRandomShield, out var items)) return false;
                var itemsOverriden = ApplyAttackOverrides(clone, cH, isNpc, items);
                humanoid.m_randomShield = itemsOverriden.ToArray();
            }
            if (Util.IsNotNull(cH.aaRandomSets))
            {
                List<GameObject[]> itemSets = new List<GameObject[]>();
                // Each RandomSet adds its aSetItems codes as one set. A set whose parsed list is
                // empty, such as one with no codes, is skipped, so no empty ItemSet is produced.
                foreach (var codes in cH.aaRandomSets.Select(a => a.aSetItems))
                {
                    if (!ParseItemList(clone, codes, out var items)) return false;
                    var itemsOverriden = ApplyAttackOverrides(clone, cH, isNpc, items);
                    if (Util.NonEmpty(items)) itemSets.Add(itemsOverriden.ToArray());
                }
                humanoid.m_randomSets = itemSets.Select((GameObject[] s) =>
                {
                    return new Humanoid.ItemSet() { m_items = s };
                }).ToArray();
            }

            // 0.1.6
            if (isNpc)
            {
                // Runs last and only for NPCs. It sets m_unarmedWeapon whatever the item lists
                // hold.
                AddNpcUnarmedAttack(clone, cH, humanoid);
            }

            return true;
        }

        internal static bool ParseItemList(GameObject clone, List<string> itemCodes, out List<ParseItemWrapper> items)
        {
            items = new List<ParseItemWrapper>();
            // A null list counts as success with no items, so the caller assigns an empty array.
            if (itemCodes == null) return true;

            foreach (var itemCode in itemCodes)
            {
                // Blank codes are kept as null placeholders, so every item stays at the same
                // position as its entry in the config list.
                if (Utility.IsNullOrWhiteSpace(itemCode))
                {
                    items.Add(null);
                    continue;
                }

                var (itemName, rest) = Util.SplitOnFirst(itemCode, "@");
                var (animationName, rest2) = Util.SplitOnFirst(rest, "@");
                var (projectileName, attackInterval) = Util.SplitOnFirst(rest2, "@");

                var item = RRRLateLoadPrefabs.FindName(itemName);
                if (item == null)
                {
                    // Fails on the first name that RRRLateLoadPrefabs cannot resolve. The caller
                    // then returns false without assigning this list.
                    RRRMobData.FailMake("Unknown Item '" + itemName + "' for '" + clone.name + "'.", clone.name);
                    return false;
                }

                items.Add(new ParseItemWrapper(item, animationName, projectileName, attackInterval));
            }

            return true;
        }

        /// <summary>
        /// Returns a list with the same length and order as the input, with null entries kept as
        /// null. Only objects that carry an ItemDrop are replaced by a factory weapon; all others
        /// pass through unchanged.
        /// </summary>
        internal static List<GameObject> ApplyAttackOverrides(GameObject owner, RRRCfgHumanoid cH, bool isNpc, List<ParseItemWrapper> items)
        {
            List<GameObject> itemsOverriden = new List<GameObject>();

            foreach (var item in items)
            {
                if (item == null)
                {
                    itemsOverriden.Add(null);
                }
                else
                {
                    GameObject gameObject = item.GameObject;
                    // A projectile given on the item itself wins. Otherwise the config-wide
                    // sAttackProjectileOverride is used, and that may also be blank.
                    string projectileToUse = Utility.IsNullOrWhiteSpace(item.ProjectileName) ? cH.sAttackProjectileOverride : item.ProjectileName;

                    if (Util.IsNotNull(gameObject.GetComponent<ItemDrop>()))
                    {
                        gameObject = RRRMobWeaponFactory.Get(owner, gameObject.name, isNpc, cH.dtAttackDamageOverride, cH.fAttackDamageTotalOverride, item.AnimationName, projectileToUse, item.AttackInterval);
                    }

                    itemsOverriden.Add(gameObject);
                }
            }

            return itemsOverriden;
        }

        /// <summary>
        /// If either damage override is set, an unarmed weapon keyed by the clone's name is built
        /// with those values. Otherwise a shared one keyed "RRR_NPC" with no overrides is used.
        /// </summary>
        internal static void AddNpcUnarmedAttack(GameObject clone, RRRCfgHumanoid cH, Humanoid h)
        {
            GameObject unarmed = null;
            if (Util.IsNotNull(cH.dtAttackDamageOverride) || cH.fAttackDamageTotalOverride.HasValue)
            {
                unarmed = RRRMobWeaponFactory.GetNpcUnarmed(clone.name, cH.dtAttackDamageOverride, cH.fAttackDamageTotalOverride);
            }
            else
            {
                unarmed = RRRMobWeaponFactory.GetNpcUnarmed("RRR_NPC", null, null);
            }
            h.m_unarmedWeapon = unarmed.GetComponent<ItemDrop>();
        }

        /// <summary>
        /// A prefab without a Humanoid returns early and leaves Category_Humanoid as it was. Every
        /// other prefab gets a fresh config.
        /// </summary>
        internal static void ConvertHumanoid(GameObject prefab, RRRMobData output)
        {
            RRRMobCustomization rrrMobCustomization = prefab.GetComponent<RRRMobCustomization>();
            Humanoid humanoid = prefab.GetComponent<Humanoid>();
            if (!Util.IsNotNull(humanoid))
            {
                return;
            }

            output.Category_Humanoid = new RRRCfgHumanoid();
            RRRCfgHumanoid cfg = output.Category_Humanoid;
            
            cfg.dtAttackDamageOverride = new RRRMobDataUtil.DamageTypes();
            // legacy_damage from 0.1.5 should be converted to attack override
            cfg.fAttackDamageTotalOverride = Util.IsNotNull(rrrMobCustomization) && rrrMobCustomization.Legacy_Damage.HasValue ? rrrMobCustomization.Legacy_Damage : null;
            cfg.sAttackProjectileOverride = null;

            // Null slots are written as empty strings, which ParseItemList reads back as null
            // entries, so a round trip keeps every position.
            cfg.aDefaultItems = humanoid.m_defaultItems.Select((GameObject go) => { return Util.IsNotNull(go) ? go.name : ""; }).ToList();
            cfg.aRandomWeapon = humanoid.m_randomWeapon.Select((GameObject go) => { return Util.IsNotNull(go) ? go.name : ""; }).ToList();
            cfg.aRandomArmor = humanoid.m_randomArmor.Select((GameObject go) => { return Util.IsNotNull(go) ? go.name : ""; }).ToList();
            cfg.aRandomShield = humanoid.m_randomShield.Select((GameObject go) => { return Util.IsNotNull(go) ? go.name : ""; }).ToList();
            cfg.aaRandomSets = humanoid.m_randomSets.Select((Humanoid.ItemSet set) =>
            {
                return RRRMobDataUtil.RandomSet.Unmake(
                    set.m_items.Select((GameObject go) => { return Util.IsNotNull(go) ? go.name : ""; })
                    .ToList());
            }).ToList();

            // When legacy damage is present, the damage-type override is set to null, so the
            // legacy total is the only damage override.
            if (Util.IsNotNull(rrrMobCustomization) && rrrMobCustomization.Legacy_Damage.HasValue)
            { 
                cfg.fAttackDamageTotalOverride = rrrMobCustomization.Legacy_Damage.Value;
                cfg.dtAttackDamageOverride = null; // Clear out default set within prefab
            }
            // Legacy default item and weapon lists, when present, replace the lists just read from
            // the Humanoid.
            if (Util.IsNotNull(rrrMobCustomization) && Util.IsNotNull(rrrMobCustomization.Legacy_DefaultItems))
                cfg.aDefaultItems = rrrMobCustomization.Legacy_DefaultItems;
            if (Util.IsNotNull(rrrMobCustomization) && Util.IsNotNull(rrrMobCustomization.Legacy_RandomWeapons))
                cfg.aRandomWeapon = rrrMobCustomization.Legacy_RandomWeapons;
        }
    }
}
