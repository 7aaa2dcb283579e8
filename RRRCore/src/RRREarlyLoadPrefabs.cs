/*
 * Queues prefabs from other code and registers them with ZNetScene and ObjectDB while ObjectDB
 * starts up. Load first resets all state. It then raises EarlyLoadPrefabs so subscribers can call
 * Add. It adds the queued prefabs to ZNetScene, in the main scene only, and to ObjectDB, then
 * blocks further Add calls until the next reset. StasisParent is an inactive GameObject that
 * survives scene loads; each reset destroys it and makes a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RRRCore
{
    public static class RRREarlyLoadPrefabs
    {
        private const string ParentName = "RRRCore_StasisParentEarly";

        public static GameObject StasisParent { get; private set; }

        private static readonly List<GameObject> PrefabsToZns = new List<GameObject>();
        private static readonly List<GameObject> PrefabsToOdb = new List<GameObject>();

        /// <summary>
        /// True from the end of Load until the next EmptySetup; Add throws while it is set.
        /// </summary>
        private static bool BuildComplete;

        public delegate void EarlyLoadPrefabsDelegate();
        public static event EarlyLoadPrefabsDelegate EarlyLoadPrefabs;

        static RRREarlyLoadPrefabs()
        {
            // The static constructor makes sure StasisParent exists before the class is first
            // used.
            EmptySetup();
        }

        internal static void EmptySetup()
        {
            if (StasisParent != null)
            {
                // Destroying the old parent also destroys any children still under it.
                UnityEngine.Object.Destroy(StasisParent);
            }
            StasisParent = new GameObject(ParentName);
            UnityEngine.Object.DontDestroyOnLoad(StasisParent);
            // Kept inactive, so the parent and its children stay disabled.
            StasisParent.SetActive(false);

            PrefabsToZns.Clear();
            PrefabsToOdb.Clear();
            BuildComplete = false;
        }

        internal static void Load()
        {
            EmptySetup();
            EarlyLoadPrefabs?.Invoke();

            if (Util.IsGameInMainScene())
            {
                // Only need to add custom prefabs to ZNetScene in MainScene.
                foreach (GameObject prefab in PrefabsToZns)
                {
                    // The stable hash of the name is the key in m_namedPrefabs, alongside the
                    // m_prefabs list.
                    int hash = prefab.name.GetStableHashCode();
                    ZNetScene.instance.m_prefabs.Add(prefab);
                    ZNetScene.instance.m_namedPrefabs.Add(hash, prefab);
                }
            }

            foreach (GameObject prefab in PrefabsToOdb)
            {
                ObjectDB.instance.m_items.Add(prefab);
            }

            // Item hashes are rebuilt only when something was added to ObjectDB.
            if (Util.NonEmpty(PrefabsToOdb))
            {
                ObjectDB.instance.UpdateItemHashes();
            }

            PrefabsToZns.Clear();
            PrefabsToOdb.Clear();
            BuildComplete = true;
        }

        public static void Add(GameObject gameObject, bool regZns = true, bool regOdb = false)
        {
            if (BuildComplete)
            {
                throw new Exception("Tried to call Add after Build. Object name: '" + gameObject.name + "'");
            }
            // Rejects a name already present in either game database or in either queue.
            if (Util.IsNotNull(FindName(gameObject.name)))
            {
                throw new Exception("There is already a prefab named: '" + gameObject.name + "'");
            }

            // An object can be queued for both databases, for one, or for neither.
            if (regZns) PrefabsToZns.Add(gameObject);
            if (regOdb) PrefabsToOdb.Add(gameObject);
        }

        // Searching for a name will return the first object with the same name.
        // This is important to remember, because there can be multiple objects with the same name.
        // This is also important, because some objects found this way are not in any database yet.
        private static GameObject FindName(string originalName)
        {
            GameObject gameObject = null;

            // MainScene
            if (Util.IsNotNull(ZNetScene.instance))
            {
                gameObject = ZNetScene.instance.GetPrefab(originalName);
            }

            // OriginalScene
            if (gameObject == null)
            {
                gameObject = ObjectDB.instance.GetItemPrefab(originalName);
            }

            // MainScene or OriginalScene
            if (gameObject == null)
            {
                gameObject = PrefabsToZns.Find(go => go.name == originalName);
            }

            // OriginalScene
            if (gameObject == null)
            {
                gameObject = PrefabsToOdb.Find(go => go.name == originalName);
            }

            return gameObject;
        }
    }
}
