/*
 * Plays the loader and the game around a single test. Each Host points the loader's static
 * Paths.ConfigPath at a new temporary folder, loads plugins through Chainloader and keeps every
 * engine object it loads or makes. Dispose unloads the kept plugins, destroys the rest in reverse
 * order and deletes the folder. Test parallelization is switched off for the assembly because that
 * config path and the plug-ins' static state are shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Plays the loader's and the game's part for one test, with a config folder of its own, and
    /// undoes what it loaded.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly List<UnityEngine.Object> m_loaded = new List<UnityEngine.Object>();

        /// <summary>
        /// A new GUID folder under the temp path for each Host, so tests never read each other's
        /// config files. Nothing here creates the folder: it exists only once something writes into
        /// it.
        /// </summary>
        public string ConfigPath { get; } = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

        public Host()
        {
            Paths.ConfigPath = ConfigPath;
        }

        public T Load<T>() where T : BaseUnityPlugin
        {
            return Keep(Chainloader.LoadPlugin<T>());
        }

        public GameObject Make(string name, bool active = true)
        {
            GameObject gameObject = Keep(new GameObject(name));
            gameObject.SetActive(active);
            return gameObject;
        }

        public T Keep<T>(T obj) where T : UnityEngine.Object
        {
            m_loaded.Add(obj);
            return obj;
        }

        public void Unload(BaseUnityPlugin plugin)
        {
            // Takes the plugin out of the loader's registry by GUID before destroying it. Tests
            // that unload Mod and load it again within one Host rely on this.
            Chainloader.PluginInfos.Remove(plugin.Info.Metadata.GUID);
            UnityEngine.Object.Destroy(plugin);
        }

        public void Dispose()
        {
            // Works from the last kept object to the first, so a plugin loaded after a World's
            // objects is unloaded while those objects still exist. Plugins go through Unload
            // first; the second Destroy then finds them already destroyed and returns at once.
            for (int i = m_loaded.Count - 1; i >= 0; i--)
            {
                if (m_loaded[i] is BaseUnityPlugin plugin)
                {
                    Unload(plugin);
                }
                UnityEngine.Object.Destroy(m_loaded[i]);
            }
            // The folder may be missing when no loaded plugin wrote a config, so it is checked
            // first.
            if (Directory.Exists(ConfigPath))
            {
                Directory.Delete(ConfigPath, true);
            }
        }
    }
}
