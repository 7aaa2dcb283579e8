// Stand-in for the game's items, attacks, damages, effects and inventory: stacks of items known
// by their shared name; the rest are plain fields.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public int CountItems(string name)
    {
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (item.m_shared.m_name == name)
            {
                count += item.m_stack;
            }
        }
        return count;
    }

    /// <summary>
    /// Takes the amount across the stacks of that name, dropping the stacks it empties.
    /// </summary>
    public void RemoveItem(string name, int amount)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
        {
            if (amount > 0 && item.m_shared.m_name == name)
            {
                int taken = Math.Min(item.m_stack, amount);
                item.m_stack -= taken;
                amount -= taken;
                if (item.m_stack == 0)
                {
                    // Nothing is signalled after a removal here, unlike the game's inventory,
                    // which marks itself changed after removing items.
                    m_inventory.Remove(item);
                }
            }
        }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;

        public enum ItemType
        {
            None,
            Material,
            Consumable,
            OneHandedWeapon,
            Bow,
            Shield,
            Helmet,
            Chest,
            Ammo,
            Legs,
            Hands,
            Trophy,
            TwoHandedWeapon,
            Torch,
            Misc,
            Shoulder,
            Utility,
            Tool
        }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType = ItemType.Misc;
            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
            public float m_attackForce = 30f;
            public string m_ammoType = "";
            public float m_aiAttackRange = 2f;
            public float m_aiAttackRangeMin;
            public float m_aiAttackInterval = 2f;
            public float m_aiAttackMaxAngle = 5f;
            public float m_holdDurationMin;
            public float m_holdStaminaDrain;
            public string m_holdAnimationState = "";
            public EffectList m_hitEffect = new EffectList();
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
        }
    }
}

public class Attack
{
    public string m_attackAnimation = "";
    public float m_speedFactor = 0.2f;
    public float m_speedFactorRotation = 0.2f;
    public float m_attackStartNoise = 10f;
    public float m_attackHitNoise = 30f;
    public GameObject m_attackProjectile;
    public float m_projectileVel = 10f;
    public float m_projectileVelMin = 2f;
    public float m_projectileAccuracy = 10f;
    public EffectList m_hitEffect = new EffectList();
}

public class Projectile : MonoBehaviour
{
}

public class HitData
{
    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune,
        Ignore,
        VeryResistant,
        VeryWeak
    }

    public struct DamageModifiers
    {
        public DamageModifier m_blunt;
        public DamageModifier m_slash;
        public DamageModifier m_pierce;
        public DamageModifier m_chop;
        public DamageModifier m_pickaxe;
        public DamageModifier m_fire;
        public DamageModifier m_frost;
        public DamageModifier m_lightning;
        public DamageModifier m_poison;
        public DamageModifier m_spirit;
    }

    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;

        /// <summary>
        /// Multiplies every kind of damage.
        /// </summary>
        public void Modify(float multiplier)
        {
            m_damage *= multiplier;
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_pierce *= multiplier;
            m_chop *= multiplier;
            m_pickaxe *= multiplier;
            m_fire *= multiplier;
            m_frost *= multiplier;
            m_lightning *= multiplier;
            m_poison *= multiplier;
            m_spirit *= multiplier;
        }
    }
}

public class EffectList
{
    public class EffectData
    {
        public GameObject m_prefab;
    }

    public EffectData[] m_effectPrefabs = new EffectData[0];
}

/// <summary>
/// Marks a prefab as a sound effect.
/// </summary>
public class ZSFX : MonoBehaviour
{
}
