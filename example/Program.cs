// The host's part for a run without the game: sets up the config folder and the few game
// objects the plug-ins need, loads the plug-ins as the loader does, then acts as the game and a
// player would.
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "program-example", "config");
System.Console.WriteLine("Config folder: " + Paths.ConfigPath);

// The game's camera, HUD, tutorial list, console and world.
GameObject cameraObject = new GameObject("Main Camera");
cameraObject.AddComponent<GameCamera>();
PostProcessingBehaviour postProcessing = cameraObject.AddComponent<PostProcessingBehaviour>();
postProcessing.profile = new PostProcessingProfile();
postProcessing.profile.bloom.m_Settings.lensDirt.intensity = 3f;
GameObject game = new GameObject("_GameMain");
game.AddComponent<MessageHud>();
game.AddComponent<Tutorial>();
game.AddComponent<Console>();
game.AddComponent<ZNetScene>();
ZoneSystem zones = game.AddComponent<ZoneSystem>();
(string name, float x, float z)[] locations = { ("Vendor_BlackForest", 700f, 500f), ("Vendor_BlackForest", -2500f, 3000f), ("Bonemass", -1500f, -2000f), ("GoblinKing", 4000f, -300f) };
for (int i = 0; i < locations.Length; i++)
{
    zones.m_locationInstances[new Vector2i(i, 0)] = new ZoneSystem.LocationInstance { m_location = new ZoneSystem.ZoneLocation { m_prefabName = locations[i].name }, m_position = new Vector3(locations[i].x, 0f, locations[i].z) };
}

Player player = new GameObject("Player").AddComponent<Player>();
Player.m_localPlayer = player;
ItemDrop.ItemData Give(string name, int stack)
{
    ItemDrop.ItemData item = new ItemDrop.ItemData { m_stack = stack };
    item.m_shared.m_name = name;
    player.m_inventory.m_inventory.Add(item);
    return item;
}
ItemDrop.ItemData seeds = Give("$item_carrotseeds", 5);
ItemDrop.ItemData pearl = Give("$item_amberpearl", 1);
RuneStone stone = new GameObject("lorestone").AddComponent<RuneStone>();
stone.m_name = "$piece_lorestone";
stone.m_text = "Here lies the path of the ancestors.";
Raven raven = new GameObject("Raven").AddComponent<Raven>();
new GameObject("bonfire").AddComponent<Fireplace>();

Chainloader.LoadPlugin<NoLensDirt.Plugin>();
Chainloader.LoadPlugin<MerchantWhereabouts.Mod>();

System.Console.WriteLine("Lens dirt intensity before scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);
SceneManager.LoadScene("main");
System.Console.WriteLine("Lens dirt intensity after scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);

System.Console.WriteLine("> The player reads the lore stone");
stone.Interact(player, false, false);
System.Console.WriteLine("> The player puts 5 carrot seeds on the stone");
stone.UseItem(player, seeds);
System.Console.WriteLine("> The player pays the raven 1 amber pearl");
raven.UseItem(player, pearl);
System.Console.WriteLine("> The player types 'findpos vendor' into the console");
Console.instance.m_input.text = "findpos vendor";
Console.instance.InputText();
