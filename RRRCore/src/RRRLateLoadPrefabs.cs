using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RRRCore
{
    /// <summary>
    /// Clones prefabs during the LateLoadPrefabs event and after it builds the custom mobs, then
    /// adds all of them to ZNetScene and ObjectDB in one batch.
    /// </summary>
    public static class RRRLateLoadPrefabs
    {
        private const string ParentName = "RRRCore_StasisParentLate";

        public static GameObject StasisParent { get; private set; }

        private static readonly List<GameObject> PrefabsToZns = new List<GameObject>();
        private static readonly List<GameObject> PrefabsToOdb = new List<GameObject>();

        public delegate void LateLoadPrefabsDelegate();
        public static event LateLoadPrefabsDelegate LateLoadPrefabs;

        static RRRLateLoadPrefabs()
        {
            EmptySetup();
        }

        internal static void EmptySetup()
        {
            if (StasisParent != null)
            {
                UnityEngine.Object.Destroy(StasisParent);
            }
            // Clones wait under an inactive parent that is kept across scene loads, so they do
            // not run.
            StasisParent = new GameObject(ParentName);
            UnityEngine.Object.DontDestroyOnLoad(StasisParent);
            StasisParent.SetActive(false);

            PrefabsToZns.Clear();
            PrefabsToOdb.Clear();
        }

        /// <summary>
        /// The lists stay filled afterwards, so FindName and Remove still see the prefabs.
        /// </summary>
        internal static void Load()
        {
            EmptySetup();
            LateLoadPrefabs?.Invoke();
            RRRCustomMobs.MakePrefabs();

            foreach (GameObject prefab in PrefabsToZns.Union(PrefabsToOdb))
            {
                RRRReplaceRefHandler.TryFixSfxAudioMixerGroup(prefab);
            }

            foreach (GameObject prefab in PrefabsToZns)
            {
                ZNetScene.instance.m_prefabs.Add(prefab);
                ZNetScene.instance.m_namedPrefabs.Add(prefab.name.GetStableHashCode(), prefab);
            }

            foreach (GameObject prefab in PrefabsToOdb)
            {
                ObjectDB.instance.m_items.Add(prefab);
            }

            if (Util.NonEmpty(PrefabsToOdb))
            {
                ObjectDB.instance.UpdateItemHashes();
            }

            // Last, so the exports see everything built here registered.
            RRRCustomMobs.DoExports();
        }

        /// <summary>
        /// Copies the prefab found by FindName under the stasis parent with a new name. By default
        /// the clone goes only to ZNetScene; regOdb adds it to ObjectDB as well.
        /// </summary>
        public static GameObject Clone(string originalName, string newName, bool regZns = true, bool regOdb = false)
        {
            GameObject original = FindName(originalName);
            if (original == null)
            {
                Plugin.log.LogError("Can't clone unknown prefab '" + originalName + "' as '" + newName + "'.");
                return null;
            }
            return Clone(original, newName, regZns, regOdb);
        }

        private static GameObject Clone(GameObject original, string newName, bool regZns, bool regOdb)
        {
            if (Util.IsNotNull(FindName(newName)))
            {
                throw new Exception("There is already a prefab named: '" + newName + "'");
            }

            GameObject clone = UnityEngine.Object.Instantiate(original, StasisParent.transform);
            clone.name = newName;

            if (regZns) PrefabsToZns.Add(clone);
            if (regOdb) PrefabsToOdb.Add(clone);
            return clone;
        }

        /// <summary>
        /// Returns the prefab already named newName with isRepeat set, else a new clone.
        /// </summary>
        public static GameObject CloneRepeatable(ref bool isRepeat, string originalName, string newName, bool regZns = true, bool regOdb = false)
        {
            GameObject existing = FindName(newName);
            isRepeat = Util.IsNotNull(existing);
            return isRepeat ? existing : Clone(originalName, newName, regZns, regOdb);
        }

        public static GameObject CloneRepeatable(ref bool isRepeat, GameObject original, string newName, bool regZns = true, bool regOdb = false)
        {
            GameObject existing = FindName(newName);
            isRepeat = Util.IsNotNull(existing);
            return isRepeat ? existing : Clone(original, newName, regZns, regOdb);
        }

        /// <summary>
        /// Takes the prefab out of the late-load lists; null when it is not there.
        /// </summary>
        public static GameObject Remove(string name)
        {
            GameObject prefab = PrefabsToZns.Find(go => go.name == name) ?? PrefabsToOdb.Find(go => go.name == name);
            PrefabsToZns.Remove(prefab);
            PrefabsToOdb.Remove(prefab);
            return prefab;
        }

        // As in RRREarlyLoadPrefabs: the first object with the name, from the game's databases,
        // then from the prefabs cloned here.
        internal static GameObject FindName(string name)
        {
            GameObject gameObject = null;

            if (Util.IsNotNull(ZNetScene.instance))
            {
                gameObject = ZNetScene.instance.GetPrefab(name);
            }

            if (gameObject == null && Util.IsNotNull(ObjectDB.instance))
            {
                gameObject = ObjectDB.instance.GetItemPrefab(name);
            }

            if (gameObject == null)
            {
                gameObject = PrefabsToZns.Find(go => go.name == name);
            }

            if (gameObject == null)
            {
                gameObject = PrefabsToOdb.Find(go => go.name == name);
            }

            return gameObject;
        }
    }
}
