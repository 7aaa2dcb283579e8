/*
 * Registers a BepInEx plugin that builds custom prefabs in two phases by adding Harmony postfixes
 * to ObjectDB startup. The early phase runs after both ObjectDB.Awake and CopyOtherDB. The late
 * phase runs after Awake only, and only in the main scene, where it loads local mob definitions
 * and then builds the late prefabs. When the config-enforcer plugin is installed, Awake also
 * registers a synced variable. The host then publishes its serialized mobs after loading. Clients
 * skip local loading and wait for the host's data instead.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Linq;
using UnityEngine;

namespace RRRCore
{
    [BepInPlugin(GUID, NAME, VERSION)]
    [HarmonyPatch]
    [BepInDependency("pfhoenix.modconfigenforcer", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        const string GUID = "com.britera.rrrcore";
        const string NAME = "RRRCore";
        const string VERSION = "0.2.5";

        /// <summary>
        /// Assigned in Awake and used by the other classes for logging, so it is null until Awake
        /// has run.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource log;

        private void Awake()
        {
            log = Logger;
            // Patches are applied before the enforcer setup, and whether or not the enforcer
            // plugin exists.
            ApplyPatches();

            if (Util.DoesPluginExist("pfhoenix.modconfigenforcer"))
            {
                MceAwake(Config);
            }
        }

        private static void MceAwake(ConfigFile config)
        {
            RRRCustomMobsMce.AwakeMceSetup(config);
        }

        private static void ApplyPatches()
        {
            var earlyObjCreate = AccessTools.Method(typeof(ObjectDB), "Awake");
            var earlyObjCopy = AccessTools.Method(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB));
            var earlyLoad = AccessTools.Method(typeof(Plugin), nameof(EarlyLoad));
            // Priority.First puts this postfix ahead of other postfixes of lower priority on the
            // same method, so early prefabs are registered before they run.
            new Harmony(GUID).Patch(earlyObjCreate,
                            prefix: null,
                            postfix: new HarmonyMethod(earlyLoad, priority:Priority.First));
            // Also fires after CopyOtherDB, so a database filled by copying gets the early prefabs
            // too.
            new Harmony(GUID).Patch(earlyObjCopy,
                            prefix: null,
                            postfix: new HarmonyMethod(earlyLoad, priority:Priority.First));

            var lateObjCreate = AccessTools.Method(typeof(ObjectDB), "Awake");
            var lateLoad = AccessTools.Method(typeof(Plugin), nameof(LateLoad));
            // Priority.Last makes this run after the other Awake postfixes, including the early
            // load above.
            new Harmony(GUID).Patch(lateObjCreate,
                            prefix: null,
                            postfix: new HarmonyMethod(lateLoad, priority:Priority.Last));
        }

        private static void EarlyLoad()
        {
            RRREarlyLoadPrefabs.Load();
        }

        private static void LateLoad()
        {
            if (Util.IsGameInMainScene())
            {
                bool isMceUsed = Util.DoesPluginExist("pfhoenix.modconfigenforcer");
                // A client using the enforcer waits for the host's mob list, which
                // RRRCustomMobsMce.OnMceConfigsReceived later deserializes and builds.
                if (isMceUsed && ZNet.instance.IsServer() == false)
                {
                    // MCE handles their own deserialization after verifying host's configs.
                    return;
                }

                // Local definitions are deserialized before the late prefab build, so
                // RRRCustomMobs holds the current mob data by the time it runs.
                RRRCustomMobs.LoadLocal();
                RRRLateLoadPrefabs.Load();

                if (isMceUsed)
                {
                    // Reached only on the host, so the list sent to clients matches what was just
                    // loaded.
                    MceSerialize();
                }
            }
        }

        private static void MceSerialize()
        {
            RRRCustomMobsMce.SerializeForMce();
        }
    }
}
