/*
 * Tests RRRCore's prefab pipeline against the RRRWorld fixture. It covers early-load registration,
 * custom mobs built from JSON, weapon clones tuned by item codes, resolution of placeholder
 * references, and the text exports. Each test registers handlers or JSON before calling Start,
 * which loads the core plug-in and wakes the databases. The results are then read from ZNetScene,
 * ObjectDB or the captured log. Mob clones are expected under the prefix RRRM_ and NPC clones
 * under RRRN_, with the source prefabs left unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using RRRCore;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RRRCoreTests
    {
        /// <summary>
        /// Creates a named object under RRREarlyLoadPrefabs.StasisParent, the parent these tests
        /// give their new prefabs before passing them to Add.
        /// </summary>
        private static GameObject EarlyPrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.parent = RRREarlyLoadPrefabs.StasisParent.transform;
            return prefab;
        }

        [Fact]
        public void EarlyLoadRegistersHandlersPrefabs()
        {
            using RRRWorld world = new RRRWorld();
            // Registration happens inside the early-load event; regOdb: true makes the prefab show
            // up in ObjectDB as well as ZNetScene.
            world.OnEarlyLoad(() => RRREarlyLoadPrefabs.Add(EarlyPrefab("RavenRune"), regOdb: true));

            world.Start();

            Assert.Equal("RavenRune", world.Zns.GetPrefab("RavenRune").name);
            Assert.Equal("RavenRune", world.Odb.GetItemPrefab("RavenRune").name);
            // Once Start has built the early prefabs, any further Add throws with a message
            // starting "Tried to call Add after Build".
            Exception late = Assert.Throws<Exception>(() => RRREarlyLoadPrefabs.Add(new GameObject("Later")));
            Assert.StartsWith("Tried to call Add after Build", late.Message);
        }

        [Fact]
        public void EarlyLoadOutsideMainSceneAndTakenNames()
        {
            using RRRWorld world = new RRRWorld();
            Exception taken = null;
            world.OnEarlyLoad(() =>
            {
                RRREarlyLoadPrefabs.Add(EarlyPrefab("RavenRune"), regOdb: true);
                // SwordIron already exists in the fixture, so this Add is expected to throw.
                // Record.Exception keeps the handler going and holds the error for the check
                // below.
                taken = Record.Exception(() => RRREarlyLoadPrefabs.Add(EarlyPrefab("SwordIron")));
            });

            // In the "start" scene the prefab is expected in ObjectDB but not in ZNetScene.
            world.Start("start");

            Assert.Null(world.Zns.GetPrefab("RavenRune"));
            Assert.NotNull(world.Odb.GetItemPrefab("RavenRune"));
            Assert.Equal("There is already a prefab named: 'SwordIron'", taken.Message);
        }

        [Fact]
        public void CustomMobFromJson()
        {
            using RRRWorld world = new RRRWorld();
            // For Bones, fMoveSpeedMulti 2 doubles Skeleton's walk speed of 5 to the expected 10.
            // bReplaceOriginalDrops leaves only the listed SwordIron drop, at chance 0.5.
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Bones"",
                ""Category_Character"": { ""sName"": ""Old bones"", ""sFaction"": ""Demon"", ""fHealth"": 90, ""fMoveSpeedMulti"": 2 },
                ""Category_BaseAI"": { ""fViewRange"": 12, ""sPathAgentType"": ""TrollSize"" },
                ""Category_CharacterDrop"": { ""bReplaceOriginalDrops"": true, ""drDrops"": [ { ""sPrefabName"": ""SwordIron"", ""fChance"": 0.5 } ] } }");
            // Without bReplaceOriginalDrops, MoreBones keeps Skeleton's Coins drop and adds the
            // listed Coins, giving two drops.
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""MoreBones"",
                ""Category_CharacterDrop"": { ""drDrops"": [ { ""sPrefabName"": ""Coins"" } ] } }");

            world.Start();

            GameObject bones = world.Zns.GetPrefab("RRRM_Bones");
            Humanoid character = bones.GetComponent<Humanoid>();
            Assert.Equal(("Old bones", Character.Faction.Demon, 90f, 10f), (character.m_name, character.m_faction, character.m_health, character.m_walkSpeed));
            Assert.Equal((12f, Pathfinding.AgentType.TrollSize), (bones.GetComponent<MonsterAI>().m_viewRange, bones.GetComponent<MonsterAI>().m_pathAgentType));
            CharacterDrop.Drop drop = Assert.Single(bones.GetComponent<CharacterDrop>().m_drops);
            Assert.Equal(("SwordIron", 0.5f), (drop.m_prefab.name, drop.m_chance));
            Assert.Equal(new[] { "Coins", "Coins" }, world.Zns.GetPrefab("RRRM_MoreBones").GetComponent<CharacterDrop>().m_drops.Select(d => d.m_prefab.name));
            // The source Skeleton keeps its name, health, walk speed and single drop, so the
            // clones were changed apart from it.
            Assert.Equal(("$enemy_skeleton", 40f, 5f), (world.Skeleton.m_name, world.Skeleton.m_health, world.Skeleton.m_walkSpeed));
            Assert.Single(world.Skeleton.GetComponent<CharacterDrop>().m_drops);
        }

        [Fact]
        public void NpcMobFromLoadLocalJsonGetsUnarmedWeapon()
        {
            using RRRWorld world = new RRRWorld();
            // An RRR_NPC source added from the local-JSON event is expected under RRRN_, not
            // RRRM_. Its unarmed weapon is expected to be registered in ObjectDB with 5 blunt
            // damage, the same as the fixture's PlayerUnarmed.
            world.OnLoadLocalJson(() => RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""RRR_NPC"", ""sNewPrefabName"": ""Trader"", ""Category_Humanoid"": {} }"));

            world.Start();

            ItemDrop unarmed = world.Zns.GetPrefab("RRRN_Trader").GetComponent<Humanoid>().m_unarmedWeapon;
            Assert.StartsWith("RRR_NPC_Unarmed_", unarmed.name);
            Assert.Equal((unarmed.name, 5f), (unarmed.m_itemData.m_shared.m_name, unarmed.m_itemData.m_shared.m_damages.m_blunt));
            Assert.Same(unarmed.gameObject, world.Odb.GetItemPrefab(unarmed.name));
            Assert.Null(world.Zns.GetPrefab("RRRM_Trader"));
        }

        [Fact]
        public void BrokenOrImpossibleMobsAreLeftOut()
        {
            using RRRWorld world = new RRRWorld();
            // Four mobs are added. The first is invalid JSON with the bare word oops on its second
            // line, hence "LineNumber: 2" in the log. The others have an unknown default item, a
            // Humanoid section on Wolf (which has no Humanoid), and one valid clone. Only the last
            // is expected to be built.
            RRRCustomMobs.Add("{\n  \"sOriginalPrefabName\": \"Skeleton\",\n  \"sNewPrefabName\": oops\n}");
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Armed"", ""Category_Humanoid"": { ""aDefaultItems"": [ ""NoSuchSword"" ] } }");
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Wolf"", ""sNewPrefabName"": ""ArmedWolf"", ""Category_Humanoid"": {} }");
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Fine"" }");

            world.Start();

            Assert.Contains("Invalid custom prefab JSON", world.Log.ToString());
            Assert.Contains("LineNumber: 2", world.Log.ToString());
            Assert.Contains("Unknown Item 'NoSuchSword' for 'RRRM_Armed'.", world.Log.ToString());
            Assert.Contains("No Humanoid component in 'RRRM_ArmedWolf'.", world.Log.ToString());
            Assert.Null(world.Zns.GetPrefab("RRRM_Armed"));
            Assert.Null(world.Zns.GetPrefab("RRRM_ArmedWolf"));
            Assert.NotNull(world.Zns.GetPrefab("RRRM_Fine"));
        }

        [Fact]
        public void HumanoidItemCodesBecomeTunedWeaponClones()
        {
            using RRRWorld world = new RRRWorld();
            // Item codes read name@animation@projectile@interval. The first entry changes all
            // three, the second keeps SwordIron's animation and projectile, and the empty string
            // leaves a null slot. The empty random set is dropped, and the SwordIron set reuses
            // the clone made for default item 1.
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Mage"", ""Category_Humanoid"": {
                ""aDefaultItems"": [ ""SwordIron@swing_axe@bow_projectile@4.5"", ""SwordIron"", """" ],
                ""aRandomWeapon"": [ ""SwordIron@stab"" ],
                ""aaRandomSets"": [ { ""aSetItems"": [] }, { ""aSetItems"": [ ""SwordIron"" ] } ],
                ""dtAttackDamageOverride"": { ""fFire"": 10 }, ""fAttackDamageTotalOverride"": 100 } }");
            // The interval "4.5" reads the same on a system whose decimal separator is a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Cloning InvariantCulture gives a writable copy whose separators can be changed. The
            // finally block restores the previous culture even if Start throws.
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator = ".";
            try
            {
                world.Start();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Humanoid mage = world.Zns.GetPrefab("RRRM_Mage").GetComponent<Humanoid>();
            ItemDrop.ItemData.SharedData spell = mage.m_defaultItems[0].GetComponent<ItemDrop>().m_itemData.m_shared;
            ItemDrop.ItemData.SharedData sword = mage.m_defaultItems[1].GetComponent<ItemDrop>().m_itemData.m_shared;
            Assert.StartsWith("RRRM_Mage_SwordIron_", mage.m_defaultItems[0].name);
            Assert.Same(mage.m_defaultItems[0], world.Odb.GetItemPrefab(mage.m_defaultItems[0].name));
            Assert.Equal(("swing_axe", "bow_projectile", 4.5f, 25f), (spell.m_attack.m_attackAnimation, spell.m_attack.m_attackProjectile.name, spell.m_aiAttackInterval, spell.m_aiAttackRange));
            // The fire override of 10 plus SwordIron's slash of 40 sums to 50. Scaling that to the
            // total of 100 doubles both, giving the expected slash 80 and fire 20.
            Assert.Equal((80f, 20f), (spell.m_damages.m_slash, spell.m_damages.m_fire));
            Assert.Equal(("swing_longsword", null, 80f), (sword.m_attack.m_attackAnimation, sword.m_attack.m_attackProjectile, sword.m_damages.m_slash));
            Assert.Null(mage.m_defaultItems[2]);
            Assert.Equal("stab", mage.m_randomWeapon[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_attack.m_attackAnimation);
            // Identical codes yield one shared clone: the random set's single item is the very
            // object in default slot 1.
            Assert.Same(mage.m_defaultItems[1], Assert.Single(Assert.Single(mage.m_randomSets).m_items));
            ItemDrop.ItemData.SharedData original = world.Odb.GetItemPrefab("SwordIron").GetComponent<ItemDrop>().m_itemData.m_shared;
            // The original SwordIron keeps its animation, 40 slash and zero fire, so all tuning
            // happened on clones.
            Assert.Equal(("swing_longsword", 40f, 0f), (original.m_attack.m_attackAnimation, original.m_damages.m_slash, original.m_damages.m_fire));
        }

        [Fact]
        public void SpawnedMobIsTamedProcreatesAndLosesHitSounds()
        {
            using RRRWorld world = new RRRWorld();
            RRRCustomMobs.Add(@"{ ""sOriginalPrefabName"": ""Skeleton"", ""sNewPrefabName"": ""Pup"",
                ""Category_Special"": { ""bAlwaysTame"": true, ""bCanProcreateWhenTame"": true, ""bSfxNoHit"": true } }");
            world.Start();

            // The spawned instance is checked rather than the prefab, since taming and hit-effect
            // changes are expected on instances.
            Humanoid pup = world.Spawn<Humanoid>("RRRM_Pup");

            Tameable tameable = pup.GetComponent<Tameable>();
            Assert.True(tameable.IsTamed());
            // The expected values, and the pregnancy duration of 300 below, match the fixture's
            // Wolf.
            Assert.Equal((600f, 1800f), (tameable.m_fedDuration, tameable.m_tamingTime));
            Procreation procreation = pup.GetComponent<Procreation>();
            Assert.Equal(300f, procreation.m_pregnancyDuration);
            Assert.Same(world.Zns.GetPrefab("RRRM_Pup"), procreation.m_offspring);
            // bSfxNoHit leaves only vfx_hit on the instance, while the prefab still holds both hit
            // effects.
            Assert.Equal(new[] { "vfx_hit" }, pup.m_hitEffects.m_effectPrefabs.Select(e => e.m_prefab.name));
            Assert.Equal(2, world.Zns.GetPrefab("RRRM_Pup").GetComponent<Humanoid>().m_hitEffects.m_effectPrefabs.Length);
        }

        [Fact]
        public void MobItemClonesAreRetunedAndReused()
        {
            using RRRWorld world = new RRRWorld();
            GameObject first = null, again = null, unarmed = null;
            world.OnLateLoad(() =>
            {
                // The first call creates Ghost_SwordIron_1 with 30 slash and bow_projectile. A
                // second call with the same name, item and index returns that object, and its 99
                // does not replace the 30.
                first = RRRMobItem.Get("Ghost", "SwordIron", 1, 30f, "bow_projectile");
                again = RRRMobItem.Get("Ghost", "SwordIron", 1, 99f);
                unarmed = RRRMobItem.GetNpcUnarmed(12.5f);
            });

            world.Start();

            Assert.Same(first, again);
            Assert.Same(first, world.Zns.GetPrefab("Ghost_SwordIron_1"));
            Assert.Same(first, world.Odb.GetItemPrefab("Ghost_SwordIron_1"));
            ItemDrop.ItemData.SharedData shared = first.GetComponent<ItemDrop>().m_itemData.m_shared;
            // Besides the damage, the clone is expected to have an empty ammo type and an AI
            // attack range of 25.
            Assert.Equal((30f, 25f, "", "bow_projectile"), (shared.m_damages.m_slash, shared.m_aiAttackRange, shared.m_ammoType, shared.m_attack.m_attackProjectile.name));
            ItemDrop.ItemData.SharedData fists = unarmed.GetComponent<ItemDrop>().m_itemData.m_shared;
            // Both the object name and the item name encode the damage as D12.5.
            Assert.Equal(("RRR_NPC_Unarmed_D12.5", "RRR_NPC_Unarmed_D12.5", 12.5f), (unarmed.name, fists.m_name, fists.m_damages.m_blunt));
            Assert.Same(unarmed, world.Odb.GetItemPrefab("RRR_NPC_Unarmed_D12.5"));
        }

        [Fact]
        public void ReplaceRefPlaceholdersResolveToGamePrefabs()
        {
            using RRRWorld world = new RRRWorld();
            world.Start();
            // Placeholders are objects named with a marker. _RRR_REPLACEREF_ is followed by a
            // prefab name, and _RRR_REPLACEPATH_ by prefab@component@field@index.
            GameObject Placeholder(string name) => world.Host.Make(name, false);
            GameObject holder = world.Host.Make("Holder", false);
            Humanoid humanoid = holder.AddComponent<Humanoid>();
            // The path entry points at index 0 of Skeleton's hit effects, which is sfx_hit in the
            // fixture.
            humanoid.m_hitEffects.m_effectPrefabs = new[] { "_RRR_REPLACEREF_vfx_hit", "_RRR_REPLACEPATH_Skeleton@Humanoid@m_hitEffects@0", "_RRR_REPLACEREF_Nope" }
                .Select(n => new EffectList.EffectData { m_prefab = Placeholder(n) }).ToArray();
            holder.AddComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop { m_prefab = Placeholder("_RRR_REPLACEREF_Coins") });
            GameObject weapon = world.Host.Make("Weapon", false);
            weapon.transform.parent = holder.transform;
            weapon.AddComponent<ItemDrop>().m_itemData.m_shared.m_attack.m_hitEffect.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = Placeholder("_RRR_REPLACEREF_sfx_hit") } };

            // ProcessReplaceRefs returns the object it was given. The Weapon child shows it is
            // expected to reach child objects too. An unknown name becomes null and is logged.
            Assert.Same(holder, RRRReplaceRefHandler.ProcessReplaceRefs(holder));

            Assert.Equal(new[] { "vfx_hit", "sfx_hit", null }, humanoid.m_hitEffects.m_effectPrefabs.Select(e => e.m_prefab?.name));
            Assert.Same(world.Odb.GetItemPrefab("Coins"), holder.GetComponent<CharacterDrop>().m_drops[0].m_prefab);
            Assert.Equal("sfx_hit", weapon.GetComponent<ItemDrop>().m_itemData.m_shared.m_attack.m_hitEffect.m_effectPrefabs[0].m_prefab.name);
            Assert.Contains("Invalid ref 'Nope'", world.Log.ToString());
        }

        [Fact]
        public void ExportUtilsListAnimsAttacksAndProjectiles()
        {
            using RRRWorld world = new RRRWorld();
            world.Start();

            RRRExportUtils.ExportAllHumanoidAnims();
            RRRExportUtils.ExportAllAttacks();
            RRRExportUtils.ExportAllProjectiles();

            // Each Humanoid gets a block headed "|----" plus its name, listing its attack
            // animations. The expected attack list holds PlayerUnarmed and SwordIron but not
            // Coins, and the projectile list holds only bow_projectile.
            Assert.Contains("|----Skeleton\n| swing_longsword\n|\n|\n", File.ReadAllText(Path.Combine(world.Host.ConfigPath, "HumanoidAnims.txt")).Replace("\r", ""));
            Assert.Equal(new[] { "PlayerUnarmed", "SwordIron" }, File.ReadAllLines(Path.Combine(world.Host.ConfigPath, "AttackNames.txt")));
            Assert.Equal(new[] { "bow_projectile" }, File.ReadAllLines(Path.Combine(world.Host.ConfigPath, "ProjectileNames.txt")));
        }
    }
}
