// The host's part for a run without the game: sets up the config folder and the few game
// objects the plug-ins need, loads the plug-ins as the loader does, then acts as the game.
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "program-example", "config");
System.Console.WriteLine("Config folder: " + Paths.ConfigPath);

GameObject cameraObject = new GameObject("Main Camera");
cameraObject.AddComponent<GameCamera>();
PostProcessingBehaviour postProcessing = cameraObject.AddComponent<PostProcessingBehaviour>();
postProcessing.profile = new PostProcessingProfile();
postProcessing.profile.bloom.m_Settings.lensDirt.intensity = 3f;

Chainloader.LoadPlugin<NoLensDirt.Plugin>();

System.Console.WriteLine("Lens dirt intensity before scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);
SceneManager.LoadScene("main");
System.Console.WriteLine("Lens dirt intensity after scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);
