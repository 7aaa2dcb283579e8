using System.IO;
using System.Linq;
using HarmonyLib;
using MerchantWhereabouts;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MerchantWhereaboutsTests
    {
        /// <summary>
        /// The game's HUD, tutorial list, console and world, a local player at the origin, a lore
        /// stone and a spawned raven.
        /// </summary>
        private sealed class World
        {
            public readonly Host Host = new Host();
            public readonly MessageHud Hud;
            public readonly ZoneSystem Zones;
            public readonly Player Player;
            public readonly RuneStone Stone;
            public readonly Raven Raven;

            public World()
            {
                GameObject game = Host.Make("_GameMain");
                Hud = game.AddComponent<MessageHud>();
                game.AddComponent<Tutorial>();
                game.AddComponent<Console>();
                game.AddComponent<ZNetScene>();
                Zones = game.AddComponent<ZoneSystem>();
                Player = Host.Make("Player").AddComponent<Player>();
                Player.m_localPlayer = Player;
                Stone = Host.Make("lorestone").AddComponent<RuneStone>();
                Stone.m_name = "$piece_lorestone";
                Raven = Host.Make("Raven").AddComponent<Raven>();
                // Raven.m_said is reached through the type, so one list serves every test.
                // Clearing it after the raven exists means each test's assertions see only lines
                // said during that test.
                Raven.m_said.Clear();
            }

            public ItemDrop.ItemData Give(string name, int stack)
            {
                // Adds the item straight to the player's inventory list. Later UseItem calls and
                // CountItems read it by its shared name, such as "$item_carrotseeds".
                ItemDrop.ItemData item = new ItemDrop.ItemData { m_stack = stack };
                item.m_shared.m_name = name;
                Player.m_inventory.m_inventory.Add(item);
                return item;
            }

            public void AddLocation(string prefabName, float x, float z)
            {
                // The key Vector2i(Count, 0) is new on each call, so repeated prefab names never
                // overwrite each other. With y at 0 and the player at the origin, each location's
                // distance is just its length in x and z, e.g. (0, 900) is 900 m.
                Zones.m_locationInstances[new Vector2i(Zones.m_locationInstances.Count, 0)] = new ZoneSystem.LocationInstance { m_location = new ZoneSystem.ZoneLocation { m_prefabName = prefabName }, m_position = new Vector3(x, 0f, z) };
            }

            public string[] Console(string line)
            {
                // Clears the chat buffer and runs the line as typed input. The first buffered line
                // after the command is dropped, so index 0 of the result is the first line the
                // tests check.
                global::Console.instance.m_chatBuffer.Clear();
                global::Console.instance.m_input.text = line;
                global::Console.instance.InputText();
                return global::Console.instance.m_chatBuffer.Skip(1).ToArray();
            }
        }

        private static string ConfigFile(Host host)
        {
            // The file name carries the same ID the patch-ownership checks look for in Harmony's
            // patch info.
            return Path.Combine(host.ConfigPath, "ralnodex.MerchantWhereabouts.cfg");
        }

        [Fact]
        public void StartWritesConfigAndRegistersDefaultTargets()
        {
            using Host host = new Host();
            // Loading alone is enough to write the whole file with its defaults.
            host.Load<Mod>();

            string text = File.ReadAllText(ConfigFile(host));
            Assert.Contains("[General]", text);
            Assert.Contains("summonRavenItemName = carrotseeds", text);
            Assert.Contains("target.GoblinKing.priceItemAmount = 20", text);
            Assert.Contains("huginIntroIrritatedHeader = Please stop doing this!\\n", text);
            // Targets are keyed by "$item_" plus each target's price item name. The keys are
            // sorted so the check does not depend on dictionary order.
            Assert.Equal(new[] { "$item_amber", "$item_amberpearl", "$item_ruby", "$item_silvernecklace" }, Mod.targets.Keys.OrderBy(k => k));
            Assert.Equal("Bonemass", Mod.targets["$item_amber"].name);
        }

        [Fact]
        public void UserTargetJoinsOnNextStartAndDisabledTargetIsLeftOut()
        {
            using Host host = new Host();
            // The first load writes the defaults. Unloading then lets the file be edited before a
            // second load reads it.
            host.Unload(host.Load<Mod>());
            string text = File.ReadAllText(ConfigFile(host)).Replace("target.Bonemass.enabled = true", "target.Bonemass.enabled = false");
            // The user target Crypt4 is inserted right under the [Targets] header, in the same key
            // pattern the defaults use.
            text = text.Replace("[Targets]", "[Targets]\ntarget.Crypt4.enabled = true\ntarget.Crypt4.name = Sunken crypt\ntarget.Crypt4.priceItemReadableName = Coins\ntarget.Crypt4.priceItemName = coins\ntarget.Crypt4.priceItemAmount = 30\n");
            File.WriteAllText(ConfigFile(host), text);

            host.Load<Mod>();

            // priceItemName coins yields the key "$item_coins". The tuple checks the section name,
            // display name, readable price name and amount all at once.
            LocationTipTarget crypt = Mod.targets["$item_coins"];
            Assert.Equal(("Crypt4", "Sunken crypt", "Coins", 30), (crypt.name, crypt.readableName, crypt.priceItemReadableName, crypt.itemPriceAmount));
            // Bonemass is the amber target by default (see the first test), so disabling it leaves
            // no "$item_amber" key.
            Assert.False(Mod.targets.ContainsKey("$item_amber"));
            Assert.Contains("target.Crypt4.priceItemAmount = 30", File.ReadAllText(ConfigFile(host)));
        }

        [Fact]
        public void DisabledModPatchesNothingAndRegistersNoTarget()
        {
            using Host host = new Host();
            // Host does not create its folder, so it is made here before the file is written.
            Directory.CreateDirectory(host.ConfigPath);
            File.WriteAllText(ConfigFile(host), "[General]\nenabled = false\n");
            host.Load<Mod>();

            Assert.Empty(Mod.targets);
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains("ralnodex.MerchantWhereabouts"));
            // Even with the plug-in disabled, the loaded config is completed, so the [Messages]
            // section still appears in the file.
            Assert.Contains("[Messages]", File.ReadAllText(ConfigFile(host)));
        }

        [Fact]
        public void LoreStoneShowsTutorialOnceAndOtherStonesNothing()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            RuneStone other = host.Make("runestone").AddComponent<RuneStone>();
            other.m_name = "$piece_runestone";

            // The other stone is read first, so the empty list shows that only the lore stone's
            // name triggers the tutorial.
            other.Interact(world.Player, false, false);
            Assert.Empty(Raven.m_said);
            world.Stone.Interact(world.Player, false, false);
            world.Stone.Interact(world.Player, false, false);

            // Two reads of the lore stone give a single line, so the tutorial is shown once. Its
            // text names the summon price of 5 carrot seeds and the merchant's pearl price of 1.
            string said = Assert.Single(Raven.m_said);
            Assert.Contains("[ 5 carrotseeds", said);
            Assert.Contains("- Direction to the Merchant The Haldor for the [1 of Shiny Pearl]", said);
        }

        [Fact]
        public void RuneStoneHoverNamesSummonItemUnlessHintIsOff()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();

            Assert.Contains("Use carrotseeds to call Hugin", world.Stone.GetHoverText());
            Mod.hoverTextTipEnabled.Value = false;
            // With the hint off, the hover text is only the stone's own name and read prompt, the
            // same text as after the plug-in is unloaded.
            Assert.Equal("$piece_lorestone\n[E] Read", world.Stone.GetHoverText());
        }

        [Fact]
        public void SummonAtRuneStone()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            ItemDrop.ItemData seeds = world.Give("$item_carrotseeds", 7);

            Assert.True(world.Stone.UseItem(world.Player, seeds));

            // 7 seeds given, 2 left: the summon took 5, the amount the tutorial text names.
            Assert.Equal(2, world.Player.m_inventory.CountItems("$item_carrotseeds"));
            Assert.Equal((MessageHud.MessageType.Center, "Hugin will appear in a moment! Look around."), world.Hud.m_shown.Last());
            Assert.Contains("Thanks for the offering!I fly high", Raven.m_said.Last());
            Assert.Contains("Goblin king for the [20 of Ruby]", Raven.m_said.Last());
        }

        [Fact]
        public void SummonWithTooFewOrAnotherItem()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            ItemDrop.ItemData seeds = world.Give("$item_carrotseeds", 3);

            Assert.True(world.Stone.UseItem(world.Player, seeds));
            // 3 seeds are below the 5 needed. UseItem still returns true, with only the refusal
            // message on the HUD and nothing taken.
            Assert.Equal((MessageHud.MessageType.TopLeft, "Not enough carrotseeds s to attract ravens attention!"), world.Hud.m_shown.Single());
            Assert.Equal(3, world.Player.m_inventory.CountItems("$item_carrotseeds"));

            // An item other than the summon item is refused (false), and the raven says nothing.
            Assert.False(world.Stone.UseItem(world.Player, world.Give("$item_wood", 10)));
            Assert.Empty(Raven.m_said);
        }

        [Fact]
        public void FiresSummonTheIrritatedRaven()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            Fireplace bonfire = host.Make("bonfire").AddComponent<Fireplace>();
            Fireplace campfire = host.Make("fire_pit").AddComponent<Fireplace>();

            // Both fires refuse at first: the bonfire with a stack of 9, the campfire even with
            // 10.
            Assert.False(bonfire.UseItem(world.Player, world.Give("$item_carrotseeds", 9)));
            Assert.False(campfire.UseItem(world.Player, world.Give("$item_carrotseeds", 10)));
            Assert.Empty(Raven.m_said);

            // Index 1 is the stack of 10 given above. After this use, 9 of the 19 seeds remain.
            // The "frustrated ravens" line is the second-to-last HUD message, and the raven's only
            // line starts with the irritated header.
            Assert.True(bonfire.UseItem(world.Player, world.Player.m_inventory.m_inventory[1]));
            Assert.Equal(9, world.Player.m_inventory.CountItems("$item_carrotseeds"));
            Assert.Equal((MessageHud.MessageType.TopLeft, "You hear frustrated ravens cry"), world.Hud.m_shown[^2]);
            Assert.StartsWith("Location hints: Please stop doing this!\n", Raven.m_said.Single());

            // The campfire accepts seeds only after campFireSummonEnabled is switched on.
            Mod.campFireSummonEnabled.Value = true;
            Assert.True(campfire.UseItem(world.Player, world.Give("$item_carrotseeds", 10)));
        }

        [Fact]
        public void PayingTheRaven()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            // Two merchants lie 1000 m north and 3000 m south of the player. The tamed effect is
            // registered under the stable hash of its name, the key m_namedPrefabs uses.
            world.AddLocation("Vendor_BlackForest", 0f, 1000f);
            world.AddLocation("Vendor_BlackForest", 0f, -3000f);
            GameObject tamedEffect = host.Make("fx_creature_tamed");
            ZNetScene.instance.m_namedPrefabs["fx_creature_tamed".GetStableHashCode()] = tamedEffect;

            Assert.True(world.Raven.UseItem(world.Player, world.Give("$item_amberpearl", 1)));
            // One pearl pays the merchant price and is taken, so the count is 0. The nearer
            // merchant gives North, and the 1000 m distance gives "A day or a bit more".
            Assert.Equal("Good, some $item_amberpearl. Nearest Merchant The Haldor is to the North from here!\n\nA day or a bit more from this point", Raven.m_said.Last());
            Assert.Equal(0, world.Player.m_inventory.CountItems("$item_amberpearl"));

            Assert.True(world.Raven.UseItem(world.Player, world.Give("$item_amber", 19)));
            Assert.StartsWith("Good, some $item_amber. But not enough", Raven.m_said.Last());
            // 19 amber is below the Bonemass price, so all 19 stay in the inventory.
            Assert.Equal(19, world.Player.m_inventory.CountItems("$item_amber"));

            Assert.True(world.Raven.UseItem(world.Player, world.Give("$item_carrotseeds", 4)));
            Assert.StartsWith("Thanks for the seeds!", Raven.m_said.Last());
            // Seeds given to the raven cost one: 4 become 3.
            Assert.Equal(3, world.Player.m_inventory.CountItems("$item_carrotseeds"));

            Assert.True(world.Raven.UseItem(world.Player, world.Give("$item_wood", 4)));
            Assert.StartsWith("Some $item_wood? Not interested.", Raven.m_said.Last());
        }

        [Fact]
        public void RavenHoverHintOnlyWhenSpawned()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();

            Assert.Contains("Give something to Hugin", world.Raven.GetHoverText());
            world.Raven.gameObject.SetActive(false);
            // Once the raven's object is inactive, only its plain name is shown, without the hint.
            Assert.Equal("Hugin", world.Raven.GetHoverText());
        }

        [Fact]
        public void FindposListsNearestMatches()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            world.AddLocation("GoblinKing", 100f, 100f);
            world.AddLocation("Vendor_BlackForest", 0f, 900f);
            for (int i = 1; i <= 6; i++)
            {
                world.AddLocation("Vendor_Meadows", 2000f * i, 0f);
            }

            string[] lines = world.Console("findpos VENDOR");

            Assert.Equal(9, lines.Length);
            Assert.Equal("Vendor_BlackForest to (0.00, 0.00, 900.00)  North, 900m", lines[0]);
            Assert.Equal("Vendor_Meadows to (2000.00, 0.00, 0.00)  East, 2000m", lines[1]);
            Assert.Equal("...and more...", lines[6]);
            Assert.Equal("distinctLocationNames: Vendor_BlackForest, Vendor_Meadows", lines[7]);
            Assert.Equal("closest Vendor_BlackForest to the  North, 900m", lines[8]);
            Assert.Equal(new[] { "no results" }, world.Console("findpos crypt"));
            // An empty filter lists every location, and GoblinKing at about 141 m is nearest.
            Assert.StartsWith("GoblinKing to (100.00, 0.00, 100.00)", world.Console("findpos")[0]);
        }

        [Fact]
        public void DestroyingThePluginRemovesPatchesAndTargets()
        {
            World world = new World();
            using Host host = world.Host;
            host.Unload(host.Load<Mod>());

            Assert.Empty(Mod.targets);
            Assert.Equal("$piece_lorestone\n[E] Read", world.Stone.GetHoverText());
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains("ralnodex.MerchantWhereabouts"));
        }

        [Fact]
        public void TargetDirectionNamesEightDirections()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            // The last two cases probe the edges near East: (100, 39) lies about 21.3° north of
            // east and stays East, while (100, -41) lies about 22.3° south of east and is already
            // South-East.
            var expected = new (float x, float z, string direction)[]
            {
                (100f, 0f, "East"), (100f, 100f, "North-East"), (0f, 100f, "North"), (-100f, 100f, "North-West"),
                (-100f, 0f, "West"), (-100f, -100f, "South-West"), (0f, -100f, "South"), (100f, -100f, "South-East"),
                (100f, 39f, "East"), (100f, -41f, "South-East")
            };

            foreach (var (x, z, direction) in expected)
            {
                TargetDirection found = TargetDirection.getFor(new ZoneSystem.LocationInstance { m_position = new Vector3(x, 0f, z) });
                Assert.Equal(direction, found.direction);
            }
        }

        [Fact]
        public void TargetDirectionDistanceBands()
        {
            World world = new World();
            using Host host = world.Host;
            host.Load<Mod>();
            // Each band starts at its lower bound: 49 m is still "blind", 50 m is "almost there",
            // and 5000 m enters the last band.
            var expected = new (float distance, string tip)[]
            {
                (49f, "I think you are blind. He is right here"), (50f, "You are almost there!"), (599f, "Not so far from this point."),
                (700f, "Less than a day from this point"), (1800f, "Two or three days from this point"), (3000f, "Three or more days from this point"),
                (4999f, "Four or even more days from this point"), (5000f, "A long way ahead awaits you.")
            };

            foreach (var (distance, tip) in expected)
            {
                TargetDirection direction = new TargetDirection { direction = "West", distance = distance };
                Assert.EndsWith(tip, direction.toLocationTip("Crypt"));
            }
            Assert.Equal("Nearest Crypt is to the West from here!\n\nNot so far from this point.", new TargetDirection { direction = "West", distance = 500f }.toLocationTip("Crypt"));
            // 1234.9 is shown as 1234, so the short tip drops the fraction rather than rounding.
            Assert.Equal(" West, 1234", new TargetDirection { direction = "West", distance = 1234.9f }.ToShortLocationTip());
        }
    }
}
