// The host's part for a run without the game: sets up the config folder and the few game
// objects the plug-ins need, loads the plug-ins as the loader does, then acts as the game and a
// player would.
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using RRRCore;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

// The config folder sits under the system temp folder, so each run reads and writes the same
// program-example/config files there.
Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "program-example", "config");
System.Console.WriteLine("Config folder: " + Paths.ConfigPath);

// The game's camera, HUD, tutorial list, console, world and databases; the databases are
// filled before they wake, so the object stays inactive until the scene loads.
GameObject cameraObject = new GameObject("Main Camera");
cameraObject.AddComponent<GameCamera>();
PostProcessingBehaviour postProcessing = cameraObject.AddComponent<PostProcessingBehaviour>();
postProcessing.profile = new PostProcessingProfile();
// A nonzero intensity, printed before and after the scene load, shows any change the plug-ins make
// to it at load.
postProcessing.profile.bloom.m_Settings.lensDirt.intensity = 3f;
GameObject game = new GameObject("_GameMain");
game.SetActive(false);
game.AddComponent<MessageHud>();
game.AddComponent<Tutorial>();
game.AddComponent<Console>();
game.AddComponent<ZNet>();
ZNetScene zns = game.AddComponent<ZNetScene>();
ObjectDB odb = game.AddComponent<ObjectDB>();
ZoneSystem zones = game.AddComponent<ZoneSystem>();
(string name, float x, float z)[] locations = { ("Vendor_BlackForest", 700f, 500f), ("Vendor_BlackForest", -2500f, 3000f), ("Bonemass", -1500f, -2000f), ("GoblinKing", 4000f, -300f) };
// Each location gets its own key (i, 0), so the two Vendor_BlackForest entries at different
// positions both stay in the dictionary.
for (int i = 0; i < locations.Length; i++)
{
    zones.m_locationInstances[new Vector2i(i, 0)] = new ZoneSystem.LocationInstance { m_location = new ZoneSystem.ZoneLocation { m_prefabName = locations[i].name }, m_position = new Vector3(locations[i].x, 0f, locations[i].z) };
}

Player player = new GameObject("Player").AddComponent<Player>();
// Game code that reaches for Player.m_localPlayer gets this player.
Player.m_localPlayer = player;
// Give adds straight to the inventory's list and returns the item, so later UseItem calls pass the
// very object that is in the inventory.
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

// The game's prefabs wait on an inactive object, as assets do.
GameObject assets = new GameObject("_Prefabs");
assets.SetActive(false);
// Every prefab goes into ZNetScene and items also into ObjectDB, in call order, and each waits
// under the inactive assets object.
T Prefab<T>(string name, bool isItem = false) where T : Component
{
    GameObject prefab = new GameObject(name);
    prefab.transform.parent = assets.transform;
    zns.m_prefabs.Add(prefab);
    if (isItem) odb.m_items.Add(prefab);
    return prefab.AddComponent<T>();
}
ItemDrop.ItemData.SharedData Weapon(string name, string animation, float slash)
{
    ItemDrop.ItemData.SharedData shared = Prefab<ItemDrop>(name, true).m_itemData.m_shared;
    (shared.m_name, shared.m_itemType, shared.m_damages.m_slash, shared.m_attack.m_attackAnimation) = ("$item_" + name.ToLower(), ItemDrop.ItemData.ItemType.OneHandedWeapon, slash, animation);
    return shared;
}
// The order of the item calls fixes the ObjectDB indexes that follow: 0 PlayerUnarmed, 1
// AxeBronze, 2 SpearFlint, 3 Coins.
Weapon("PlayerUnarmed", "punch", 0f).m_damages.m_blunt = 5f;
Weapon("AxeBronze", "swing_axe", 20f);
Weapon("SpearFlint", "spear_poke", 15f);
Prefab<ItemDrop>("Coins", true).m_itemData.m_shared.m_name = "$item_coins";
Prefab<Projectile>("projectile_fireball");
Prefab<AudioSource>("sfx_neck_death").outputAudioMixerGroup = new UnityEngine.Audio.AudioMixerGroup { name = "SFX" };
// Index 0 is PlayerUnarmed, the weapon RRRMobWeaponFactory.GetNpcUnarmed clones from the Player
// prefab.
Prefab<Player>("Player").m_unarmedWeapon = odb.m_items[0].GetComponent<ItemDrop>();
Tameable wolf = Prefab<Tameable>("Wolf");
wolf.gameObject.AddComponent<Procreation>();
(wolf.m_fedDuration, wolf.m_tamingTime) = (600f, 1800f);
Humanoid goblin = Prefab<Humanoid>("Goblin");
(goblin.m_name, goblin.m_faction, goblin.m_health) = ("$enemy_goblin", Character.Faction.PlainsMonsters, 175f);
// Index 1 makes AxeBronze the goblin's default item.
goblin.m_defaultItems = new[] { odb.m_items[1] };
goblin.gameObject.AddComponent<MonsterAI>();
// Index 3 is Coins: the plain goblin drops up to 5 of them.
goblin.gameObject.AddComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop { m_prefab = odb.m_items[3], m_amountMax = 5 });

// A calling plug-in's part: one prefab added at early load, one custom mob given as JSON.
RRREarlyLoadPrefabs.EarlyLoadPrefabs += () =>
{
    // The rune is parented under the early stasis parent before it is added, like the clones made
    // there.
    GameObject rune = new GameObject("RavenRune");
    rune.transform.parent = RRREarlyLoadPrefabs.StasisParent.transform;
    rune.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_ravenrune";
    RRREarlyLoadPrefabs.Add(rune, regZns: true, regOdb: true);
};
// The original is not RRR_NPC, so RRRMobData.Make clones it as "RRRM_GoblinShaman", the name
// looked up after the scene loads; if the total of 60 reaches Util.RetuneDamage, SpearFlint's lone
// 15 slash scales by 60 / 15 = 4 to 60.
RRRCustomMobs.Add(@"{
  ""sOriginalPrefabName"": ""Goblin"",
  ""sNewPrefabName"": ""GoblinShaman"",
  ""Category_Character"": { ""sName"": ""Goblin shaman"", ""sFaction"": ""Boss"", ""fHealth"": 400, ""fMoveSpeedMulti"": 1.5 },
  ""Category_BaseAI"": { ""fViewRange"": 40 },
  ""Category_Humanoid"": { ""aDefaultItems"": [ ""SpearFlint@staff_fireball@projectile_fireball@3"" ], ""fAttackDamageTotalOverride"": 60 },
  ""Category_CharacterDrop"": { ""drDrops"": [ { ""sPrefabName"": ""Coins"", ""iAmountMin"": 10, ""iAmountMax"": 20 } ] },
  ""Category_Special"": { ""bAlwaysTame"": true, ""bCommandableWhenTame"": true }
}");

// The early-load handler and the mob JSON are already registered before any plug-in is loaded.
Chainloader.LoadPlugin<NoLensDirt.Plugin>();
Chainloader.LoadPlugin<MerchantWhereabouts.Mod>();
Chainloader.LoadPlugin<RRRCore.Plugin>();

System.Console.WriteLine("Lens dirt intensity before scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);
// The scene becomes main before the game object wakes, so checks such as Util.IsGameInMainScene
// already see main when its components wake.
SceneManager.LoadScene("main");
game.SetActive(true);
System.Console.WriteLine("Lens dirt intensity after scene load: " + postProcessing.profile.bloom.m_Settings.lensDirt.intensity);

System.Console.WriteLine("Early-load prefab RavenRune in ZNetScene: " + (zns.GetPrefab("RavenRune") != null) + ", in ObjectDB: " + (odb.GetItemPrefab("RavenRune") != null));
// Instantiating with no parent spawns a copy outside the inactive stasis parent, so the copy runs.
Humanoid shaman = Object.Instantiate(zns.GetPrefab("RRRM_GoblinShaman")).GetComponent<Humanoid>();
ItemDrop.ItemData.SharedData staff = shaman.m_defaultItems[0].GetComponent<ItemDrop>().m_itemData.m_shared;
System.Console.WriteLine("Spawned " + shaman.name + ": " + shaman.m_name + ", faction " + shaman.m_faction + ", health " + shaman.m_health + ", run speed " + shaman.m_runSpeed + ", view range " + shaman.GetComponent<MonsterAI>().m_viewRange + ", tamed " + shaman.GetComponent<Tameable>().IsTamed());
System.Console.WriteLine("  weapon " + shaman.m_defaultItems[0].name + ": attack " + staff.m_attack.m_attackAnimation + " firing " + staff.m_attack.m_attackProjectile.name + " every " + staff.m_aiAttackInterval + "s, slash damage " + staff.m_damages.m_slash);
CharacterDrop.Drop drop = shaman.GetComponent<CharacterDrop>().m_drops[^1];
// The original Goblin's name and health show that the clone's changes did not touch it.
System.Console.WriteLine("  also drops " + drop.m_amountMin + "-" + drop.m_amountMax + " " + drop.m_prefab.name + "; the original Goblin keeps " + goblin.m_name + ", health " + goblin.m_health);

System.Console.WriteLine("> The player reads the lore stone");
stone.Interact(player, false, false);
System.Console.WriteLine("> The player puts 5 carrot seeds on the stone");
stone.UseItem(player, seeds);
System.Console.WriteLine("> The player pays the raven 1 amber pearl");
raven.UseItem(player, pearl);
System.Console.WriteLine("> The player types 'findpos vendor' into the console");
// The text is set on the input field first, and InputText then runs it as if the player had typed
// it.
Console.instance.m_input.text = "findpos vendor";
Console.instance.InputText();
