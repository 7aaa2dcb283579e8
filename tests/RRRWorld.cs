/*
 * Builds the fixture the RRRCore tests run against. Game prefabs are created under one holder
 * object and added straight into the ZNetScene and ObjectDB lists. The object carrying ZNet,
 * ZNetScene and ObjectDB is switched on only in Start. Handlers added through the On methods are
 * recorded so that Dispose can remove them, along with the core's Harmony patches and the console
 * redirect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using RRRCore;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>
    /// A small world of game prefabs for RRRCore, with ZNetScene, ObjectDB and ZNet filled while
    /// asleep; Start loads RRRCore and wakes them in a scene. The log is captured.
    /// </summary>
    public sealed class RRRWorld : IDisposable
    {
        public readonly Host Host = new Host();
        public readonly ZNetScene Zns;
        public readonly ObjectDB Odb;
        public readonly ZNet Net;
        public readonly Humanoid Skeleton;
        public readonly StringWriter Log = new StringWriter();

        private readonly GameObject m_main;
        private readonly GameObject m_assets;
        private readonly List<Action> m_undo = new List<Action>();
        private readonly TextWriter m_out = System.Console.Out;

        public RRRWorld()
        {
            // Console output goes to Log until Dispose restores the writer saved in m_out; tests
            // search Log for expected error messages.
            System.Console.SetOut(Log);
            m_assets = Host.Make("_Prefabs", false);
            m_main = Host.Make("_GameMain", false);
            Net = m_main.AddComponent<ZNet>();
            Zns = m_main.AddComponent<ZNetScene>();
            Odb = m_main.AddComponent<ObjectDB>();

            // Creation order fixes the indexes used below. ObjectDB holds PlayerUnarmed 0,
            // SwordIron 1 and Coins 2. ZNetScene holds those three, then bow_projectile 3,
            // sfx_neck_death 4, sfx_hit 5 and vfx_hit 6.
            Item("PlayerUnarmed", "punch").m_damages.m_blunt = 5f;
            Item("SwordIron", "swing_longsword").m_damages.m_slash = 40f;
            Item("Coins", "").m_itemType = ItemDrop.ItemData.ItemType.Material;
            Prefab<Projectile>("bow_projectile");
            Prefab<AudioSource>("sfx_neck_death").outputAudioMixerGroup = new UnityEngine.Audio.AudioMixerGroup();
            Prefab<ZSFX>("sfx_hit");
            Prefab<Transform>("vfx_hit");
            Prefab<Player>("Player").m_unarmedWeapon = Odb.m_items[0].GetComponent<ItemDrop>();

            Tameable wolf = Prefab<Tameable>("Wolf");
            (wolf.m_fedDuration, wolf.m_tamingTime) = (600f, 1800f);
            wolf.gameObject.AddComponent<Character>();
            wolf.gameObject.AddComponent<MonsterAI>();
            wolf.gameObject.AddComponent<Procreation>().m_pregnancyDuration = 300f;

            // Skeleton gets SwordIron as its default item, sfx_hit and vfx_hit as hit effects, and
            // a Coins drop of up to 3. The mob tests compare clones against these values.
            Skeleton = Prefab<Humanoid>("Skeleton");
            (Skeleton.m_name, Skeleton.m_faction, Skeleton.m_health) = ("$enemy_skeleton", Character.Faction.Undead, 40f);
            Skeleton.m_defaultItems = new[] { Odb.m_items[1] };
            Skeleton.m_hitEffects.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = Zns.m_prefabs[5] }, new EffectList.EffectData { m_prefab = Zns.m_prefabs[6] } };
            Skeleton.gameObject.AddComponent<MonsterAI>();
            Skeleton.gameObject.AddComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop { m_prefab = Odb.m_items[2], m_amountMax = 3 });

            // RRR_NPC is the NPC source prefab: a Humanoid with a MonsterAI.
            Prefab<Humanoid>("RRR_NPC").gameObject.AddComponent<MonsterAI>();
        }

        /// <summary>
        /// Creates a named object under the assets holder and adds it to ZNetScene, and to ObjectDB
        /// when isItem is set. An existing component of type T is returned if GetComponent finds
        /// one, as with Transform; otherwise one is added.
        /// </summary>
        public T Prefab<T>(string name, bool isItem = false) where T : Component
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.parent = m_assets.transform;
            Zns.m_prefabs.Add(prefab);
            if (isItem)
            {
                Odb.m_items.Add(prefab);
            }
            return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
        }

        public ItemDrop.ItemData.SharedData Item(string name, string animation)
        {
            // Each item gets a display name of $item_ plus its lowercase name, and the one-handed
            // weapon type. Callers may override the type, as Coins does.
            ItemDrop.ItemData.SharedData shared = Prefab<ItemDrop>(name, true).m_itemData.m_shared;
            (shared.m_name, shared.m_itemType, shared.m_attack.m_attackAnimation) = ("$item_" + name.ToLower(), ItemDrop.ItemData.ItemType.OneHandedWeapon, animation);
            return shared;
        }

        /// <summary>
        /// Each On method subscribes the handler to a static event and queues its removal, so no
        /// handler outlives the test.
        /// </summary>
        public void OnEarlyLoad(RRREarlyLoadPrefabs.EarlyLoadPrefabsDelegate handler)
        {
            RRREarlyLoadPrefabs.EarlyLoadPrefabs += handler;
            m_undo.Add(() => RRREarlyLoadPrefabs.EarlyLoadPrefabs -= handler);
        }

        public void OnLateLoad(RRRLateLoadPrefabs.LateLoadPrefabsDelegate handler)
        {
            RRRLateLoadPrefabs.LateLoadPrefabs += handler;
            m_undo.Add(() => RRRLateLoadPrefabs.LateLoadPrefabs -= handler);
        }

        public void OnLoadLocalJson(RRRCustomMobs.LoadLocalJsonDelegate handler)
        {
            RRRCustomMobs.LoadLocalJson += handler;
            m_undo.Add(() => RRRCustomMobs.LoadLocalJson -= handler);
        }

        /// <summary>
        /// Loads RRRCore as the loader does, then the scene, and wakes the game's databases.
        /// </summary>
        public void Start(string scene = "main")
        {
            Host.Load<RRRCore.Plugin>();
            SceneManager.LoadScene(scene);
            m_main.SetActive(true);
        }

        public T Spawn<T>(string prefabName)
        {
            // Instantiates the named ZNetScene prefab, passes the instance to Host.Keep and
            // returns its T component.
            return Host.Keep(UnityEngine.Object.Instantiate(Zns.GetPrefab(prefabName))).GetComponent<T>();
        }

        public void Dispose()
        {
            // Teardown order: handlers are removed, leftover JSON is taken up, the core's patches
            // are removed, Host is disposed, and the console writer is restored last.
            m_undo.ForEach(undo => undo());
            // Takes up JSON that no late load consumed, so the next test starts without it.
            RRRCustomMobs.LoadLocal();
            new Harmony("com.britera.rrrcore").UnpatchSelf();
            Host.Dispose();
            System.Console.SetOut(m_out);
        }
    }
}
