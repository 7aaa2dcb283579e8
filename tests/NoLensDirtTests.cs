/*
 * Tests that the NoLensDirt plug-in sets bloom lens-dirt intensity to zero on a scene load and
 * leaves bloom intensity alone. It also checks that scenes with no camera, or a camera without
 * post-processing, load without error. A third test checks that an unloaded plug-in changes
 * nothing, while another plug-in's patches stay in place.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class NoLensDirtTests
    {
        /// <summary>
        /// Builds a camera carrying GameCamera and a PostProcessingBehaviour with a fresh profile.
        /// Lens dirt starts at 3 and bloom at 0.5, so each test can tell which of the two a scene
        /// load changed.
        /// </summary>
        private static PostProcessingBehaviour MakeCamera(Host host)
        {
            GameObject camera = host.Make("Main Camera");
            camera.AddComponent<GameCamera>();
            PostProcessingBehaviour behaviour = camera.AddComponent<PostProcessingBehaviour>();
            behaviour.profile = new PostProcessingProfile();
            behaviour.profile.bloom.m_Settings.lensDirt.intensity = 3f;
            behaviour.profile.bloom.m_Settings.bloom.intensity = 0.5f;
            return behaviour;
        }

        [Fact]
        public void SceneLoadTurnsLensDirtOffAndLeavesBloom()
        {
            using Host host = new Host();
            PostProcessingBehaviour behaviour = MakeCamera(host);
            host.Load<NoLensDirt.Plugin>();

            SceneManager.LoadScene("main");

            Assert.Equal(0f, behaviour.profile.bloom.m_Settings.lensDirt.intensity);
            Assert.Equal(0.5f, behaviour.profile.bloom.m_Settings.bloom.intensity);
        }

        [Fact]
        public void ScenesWithoutCameraOrPostProcessingArePassedOver()
        {
            using Host host = new Host();
            host.Load<NoLensDirt.Plugin>();
            SceneManager.LoadScene("start");

            // This test has no asserts and passes if neither load throws: first a scene with no
            // camera, then one whose camera has no PostProcessingBehaviour.
            host.Make("Bare Camera").AddComponent<GameCamera>();
            SceneManager.LoadScene("main");
        }

        [Fact]
        public void DestroyedPluginIsNoLongerReached()
        {
            using Host host = new Host();
            PostProcessingBehaviour behaviour = MakeCamera(host);
            host.Load<MerchantWhereabouts.Mod>();
            // Unload takes the instance that Load returns. The other mod is loaded first so that
            // its patches exist and can be checked after the unload.
            host.Unload(host.Load<NoLensDirt.Plugin>());

            SceneManager.LoadScene("main");

            // 3 is the value MakeCamera set, so the scene load reached no lens-dirt handler.
            Assert.Equal(3f, behaviour.profile.bloom.m_Settings.lensDirt.intensity);
            // Another plug-in's patches stay in place.
            Assert.Contains("ralnodex.MerchantWhereabouts", HarmonyLib.Harmony.GetPatchInfo(HarmonyLib.AccessTools.Method(typeof(RuneStone), nameof(RuneStone.GetHoverText))).Owners);
        }
    }
}
