/*
 * Tests how custom mobs reach a client through the config enforcer, and how existing prefabs are
 * exported to JSON files. The sync test serializes the host's configs into a byte array inside one
 * world, disposes that world, then feeds the bytes into a second world acting as client. The
 * export tests drive the exporter through a setting in the cfg file. They check the JSON that is
 * written, the setting afterwards, and whether the JSON rebuilds the same mob.
 */
using System.IO;
using ModConfigEnforcer;
using RRRCore;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RRRCoreSyncAndExportTests
    {
        /// <summary>
        /// Clones Skeleton as Ghost with a new display name and 66 health; the tests expect it
        /// under the prefab name RRRM_Ghost.
        /// </summary>
        private const string GhostJson = @"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Ghost"", ""Category_Character"": { ""sName"": ""Pale ghost"", ""fHealth"": 66 } }";

        [Fact]
        public void ClientRebuildsTheHostsMobsFromTheSyncedList()
        {
            byte[] package;
            // The host world is disposed before the client is built, so only the bytes in package
            // carry its mob list across.
            using (RRRWorld host = new RRRWorld())
            {
                host.Host.Load<ModConfigEnforcer.Plugin>();
                RRRCustomMobs.Add(GhostJson);
                host.Start();
                ZPackage pkg = new ZPackage();
                ConfigManager.SerializeConfigs(pkg);
                package = pkg.GetArray();
            }

            using RRRWorld client = new RRRWorld();
            client.Net.m_isServer = false;
            client.Host.Load<ModConfigEnforcer.Plugin>();
            // A mob added only on the client; the checks before and after the deserialize show it
            // is built at neither point.
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""ClientOnly"" }");
            client.Start();
            Assert.Null(client.Zns.GetPrefab("RRRM_ClientOnly"));

            // Deserializing the host's package is what makes the client build RRRM_Ghost.
            ConfigManager.DeserializeConfigs(new ZPackage(package));

            Character ghost = client.Zns.GetPrefab("RRRM_Ghost").GetComponent<Character>();
            Assert.Equal(("Pale ghost", 66f), (ghost.m_name, ghost.m_health));
            Assert.Null(client.Zns.GetPrefab("RRRM_ClientOnly"));
        }

        [Fact]
        public void MonsterExportIsWrittenOnceAndMakesTheSameMob()
        {
            string json;
            using (RRRWorld world = new RRRWorld())
            {
                Directory.CreateDirectory(world.Host.ConfigPath);
                // The setting lists Skeleton, an empty entry and an unknown name. Only an
                // ExportedSkeleton file is read back, and after Start the setting is empty both in
                // memory and in the file.
                File.WriteAllText(Path.Combine(world.Host.ConfigPath, "com.britera.rrrmonsters.cfg"), "[Utility]\nExportExistingPrefabs = Skeleton, ,Nope\n");
                world.Host.Load<RRRMonsters.Plugin>();
                world.Start();

                json = File.ReadAllText(Path.Combine(world.Host.ConfigPath, "rrrmonsters.custom.ExportedSkeleton.json"));
                Assert.Equal("", RRRMonsters.Configs.Config_ExportExistingPrefabs.Value);
                Assert.Contains("ExportExistingPrefabs = \n", File.ReadAllText(Path.Combine(world.Host.ConfigPath, "com.britera.rrrmonsters.cfg")));
            }
            Assert.Contains("\"sOriginalPrefabName\": \"Skeleton\"", json);

            using RRRWorld again = new RRRWorld();
            RRRCustomMobs.Add(json);
            again.Start();

            Humanoid exported = again.Zns.GetPrefab("RRRM_ExportedSkeleton").GetComponent<Humanoid>();
            Assert.Equal(("$enemy_skeleton", Character.Faction.Undead, 40f, 5f), (exported.m_name, exported.m_faction, exported.m_health, exported.m_walkSpeed));
            Assert.Equal("Coins", Assert.Single(exported.GetComponent<CharacterDrop>().m_drops).m_prefab.name);
            Assert.Equal(40f, exported.m_defaultItems[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_damages.m_slash);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void DedicatedServerOrClientWritesNoExport(bool isServer, bool isDedicated)
        {
            using RRRWorld world = new RRRWorld();
            // Sets Utility/ExportExistingPrefabs to Skeleton through the loaded plug-in's config
            // before Start.
            world.Host.Load<RRRMonsters.Plugin>().Config.Bind("Utility", "ExportExistingPrefabs", "").Value = "Skeleton";
            world.Host.Load<RRRNpcs.Plugin>();
            (world.Net.m_isServer, world.Net.m_isDedicated) = (isServer, isDedicated);

            world.Start();

            // Neither a dedicated server nor a plain client writes an rrr*.json file, and the
            // setting keeps its value.
            Assert.Empty(Directory.GetFiles(world.Host.ConfigPath, "rrr*.json"));
            Assert.Equal("Skeleton", RRRMonsters.Configs.Config_ExportExistingPrefabs.Value);
        }

        [Fact]
        public void NpcExportsConvertLegacyNpcs()
        {
            using RRRWorld world = new RRRWorld();
            world.Host.Load<RRRNpcs.Plugin>();
            // Marks RRRN_Smith for conversion; the late-load handler then clones RRR_NPC under
            // that name with its own display name.
            RRRNpcs.Plugin.Config_ConvertOldCustomCfgs.Add("RRRN_Smith");
            world.OnLateLoad(() => RRRLateLoadPrefabs.Clone("RRR_NPC", "RRRN_Smith", regOdb: true).GetComponent<Humanoid>().m_name = "Old smith");

            world.Start();

            // After Start an example file and a Smith file exist, the legacy prefab is gone from
            // both databases, and the conversion list is null.
            Assert.Contains("\"sOriginalPrefabName\": \"RRR_NPC\"", File.ReadAllText(Path.Combine(world.Host.ConfigPath, "rrrnpcs.custom.Example.json")));
            string smith = File.ReadAllText(Path.Combine(world.Host.ConfigPath, "rrrnpcs.custom.Smith.json"));
            Assert.Contains("\"sName\": \"Old smith\"", smith);
            Assert.Contains("\"sNewPrefabName\": \"Smith\"", smith);
            Assert.Null(world.Zns.GetPrefab("RRRN_Smith"));
            Assert.Null(world.Odb.GetItemPrefab("RRRN_Smith"));
            Assert.Null(RRRNpcs.Plugin.Config_ConvertOldCustomCfgs);
        }
    }
}
