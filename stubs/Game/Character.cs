// Stand-in for the game's creatures, their AI, taming and procreation, and the local player:
// only the members the plug-ins call, as plain fields.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction
    {
        Players,
        AnimalsVeg,
        ForestMonsters,
        Undead,
        Demon,
        MountainMonsters,
        SeaMonsters,
        PlainsMonsters,
        Boss,
        MistlandsMonsters,
        Dverger
    }

    public string m_name = "";
    public Faction m_faction = Faction.AnimalsVeg;
    public bool m_boss;
    public string m_bossEvent = "";
    public string m_defeatSetGlobalKey = "";
    public float m_crouchSpeed = 2f;
    public float m_walkSpeed = 5f;
    public float m_speed = 10f;
    public float m_turnSpeed = 300f;
    public float m_runSpeed = 20f;
    public float m_runTurnSpeed = 300f;
    public float m_flySlowSpeed = 5f;
    public float m_flyFastSpeed = 12f;
    public float m_flyTurnSpeed = 12f;
    public float m_acceleration = 1f;
    public float m_airControl = 0.1f;
    public float m_swimSpeed = 2f;
    public float m_swimTurnSpeed = 100f;
    public float m_swimAcceleration = 0.05f;
    public bool m_tolerateWater = true;
    public bool m_tolerateFire;
    public bool m_tolerateSmoke = true;
    public float m_health = 10f;
    public HitData.DamageModifiers m_damageModifiers;
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_deathEffects = new EffectList();

    /// <summary>
    /// Hands the text to the message HUD.
    /// </summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance != null)
        {
            MessageHud.instance.ShowMessage(type, msg, amount, icon);
        }
    }
}

public class Humanoid : Character
{
    public class ItemSet
    {
        public GameObject[] m_items = new GameObject[0];
    }

    public Inventory m_inventory = new Inventory();
    public GameObject[] m_defaultItems = new GameObject[0];
    public GameObject[] m_randomWeapon = new GameObject[0];
    public GameObject[] m_randomArmor = new GameObject[0];
    public GameObject[] m_randomShield = new GameObject[0];
    public ItemSet[] m_randomSets = new ItemSet[0];
    public ItemDrop m_unarmedWeapon;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    private readonly HashSet<string> m_shownTutorials = new HashSet<string>();

    public bool HaveSeenTutorial(string name)
    {
        return m_shownTutorials.Contains(name);
    }

    /// <summary>
    /// A tutorial not seen yet, or a forced one, is marked seen and shown.
    /// </summary>
    public void ShowTutorial(string name, bool force = false)
    {
        if (!force && HaveSeenTutorial(name))
        {
            return;
        }
        m_shownTutorials.Add(name);
        Tutorial.instance.ShowText(name);
    }
}

public class BaseAI : MonoBehaviour
{
    public float m_viewRange = 50f;
    public float m_viewAngle = 90f;
    public float m_hearRange = 9999f;
    public Pathfinding.AgentType m_pathAgentType = Pathfinding.AgentType.Humanoid;
    public float m_randomCircleInterval = 2f;
    public float m_randomMoveInterval = 5f;
    public float m_randomMoveRange = 4f;
    public bool m_avoidFire;
    public bool m_afraidOfFire;
    public bool m_avoidWater = true;
    public string m_spawnMessage = "";
    public string m_deathMessage = "";
}

public class MonsterAI : BaseAI
{
    public EffectList m_alertedEffects = new EffectList();
    public EffectList m_idleSound = new EffectList();
}

public class Tameable : MonoBehaviour
{
    public float m_fedDuration = 30f;
    public float m_tamingTime = 1800f;
    public EffectList m_tamedEffect = new EffectList();
    public EffectList m_sootheEffect = new EffectList();
    public EffectList m_petEffect = new EffectList();
    public bool m_commandable;

    /// <summary>
    /// The tamed state lives only in this field in the stub, while the game keeps it in the
    /// creature's networked data, which other clients share.
    /// </summary>
    private bool m_tamed;

    public bool IsTamed()
    {
        return m_tamed;
    }

    public void Tame()
    {
        m_tamed = true;
    }
}

public class Procreation : MonoBehaviour
{
    public float m_updateInterval = 10f;
    public float m_pregnancyChance = 0.5f;
    public float m_pregnancyDuration = 10f;
    public GameObject m_offspring;
    public EffectList m_birthEffects = new EffectList();
    public EffectList m_loveEffects = new EffectList();
}

public class CharacterDrop : MonoBehaviour
{
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
    }

    public List<Drop> m_drops = new List<Drop>();
}

namespace Pathfinding
{
    public enum AgentType
    {
        Humanoid = 1,
        TrollSize,
        HugeSize,
        HorseSize,
        HumanoidNoSwim,
        HumanoidAvoidWater,
        Fish,
        Wolf,
        BigFish,
        GoblinBruteSize,
        HumanoidBigNoSwim
    }
}
