/*
 * After every scene load, sets the bloom lens dirt intensity on the game camera's post-processing
 * profile to zero. Awake applies this assembly's Harmony patches and subscribes the scene handler,
 * and OnDestroy removes both.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

namespace NoLensDirt
{
    [BepInPlugin("Ralvovia.NoLensDirt", ModName, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Version = "1.0";
        public const string ModName = "No lens dirt";

        Harmony _Harmony;

        public static ManualLogSource Log;

        void Awake()
        {
            Log = new ManualLogSource(null);
            _Harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void _RemoveLensDirt()
        {
            var gameCamera = GameCamera.instance;
            // Scenes with no camera or no post-processing component are skipped silently and
            // retried on the next scene load.
            if (gameCamera == null) return;

            var postProcessingBehaviour = gameCamera.gameObject.GetComponent<PostProcessingBehaviour>();
            if (postProcessingBehaviour == null) return;

            postProcessingBehaviour.profile.bloom.m_Settings.lensDirt.intensity = 0f;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            _RemoveLensDirt();
        }

        void OnDestroy()
        {
            // Unsubscribing stops the static sceneLoaded event from calling into a destroyed
            // plugin.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            if (_Harmony != null) _Harmony.UnpatchSelf();
        }
    }
}
