/*
 * Debug dumps that write text files into the BepInEx config folder and log a warning for each
 * entry. One lists each Humanoid prefab with the primary attack animations of its possible items.
 * One lists item names of one-handed, two-handed and bow type. One lists prefabs that carry a
 * Projectile component.
 */
using BepInEx;
using System.IO;
using UnityEngine;

namespace RRRCore
{
    public static class RRRExportUtils
    {
        public static void ExportAllHumanoidAnims()
        {
            // This StreamWriter constructor overwrites an existing file rather than appending to
            // it.
            using (StreamWriter writer = new StreamWriter(Path.Combine(Paths.ConfigPath, "HumanoidAnims.txt")))
            {
                foreach (GameObject gameObject in ZNetScene.instance.m_prefabs)
                {
                    Humanoid humanoid = gameObject.GetComponent<Humanoid>();
                    if (humanoid != null)
                    {
                        Plugin.log.LogWarning("Printing: " + humanoid.name);

                        // The set removes duplicates when an item appears in more than one list.
                        System.Collections.Generic.HashSet<GameObject> weps = new System.Collections.Generic.HashSet<GameObject>();
                        weps.UnionWith(humanoid.m_defaultItems);
                        weps.UnionWith(humanoid.m_randomWeapon);
                        weps.UnionWith(humanoid.m_randomArmor);
                        weps.UnionWith(humanoid.m_randomShield);
                        // Each random set contributes its items one set at a time.
                        if (Util.IsNotNull(humanoid.m_randomSets))
                        {
                            foreach (Humanoid.ItemSet set in humanoid.m_randomSets)
                            {
                                weps.UnionWith(set.m_items);
                            }
                        }

                        // Each humanoid block is a "|----Name" header, then one "| animation" line
                        // per item, then two "|" lines.
                        writer.WriteLine("|----" + gameObject.name);

                        foreach (GameObject wep in weps)
                        {
                            // Null entries in the item lists are skipped.
                            if (wep != null)
                            {
                                ItemDrop itemDrop = wep.GetComponent<ItemDrop>();
                                if (itemDrop != null)
                                {
                                    // A missing m_itemData gives null here, and that item is
                                    // skipped.
                                    ItemDrop.ItemData.SharedData shared = itemDrop.m_itemData?.m_shared;
                                    if (shared != null)
                                    {
                                        Attack primary = shared.m_attack;
                                        if (primary != null)
                                        {
                                            Plugin.log.LogWarning("Printing: " + wep.name);
                                            string name = primary.m_attackAnimation;
                                            // Blank animation names are not written.
                                            if (name.IsNullOrWhiteSpace() == false)
                                            {
                                                writer.WriteLine("| " + name);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        writer.WriteLine("|");
                        writer.WriteLine("|");
                    }
                }
            }
        }

        public static void ExportAllAttacks()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(Paths.ConfigPath, "AttackNames.txt")))
            {
                // The union keeps an object only once when both ZNetScene and ObjectDB hold it.
                System.Collections.Generic.HashSet<GameObject> all = new System.Collections.Generic.HashSet<GameObject>();
                all.UnionWith(ZNetScene.instance.m_prefabs);
                all.UnionWith(ObjectDB.instance.m_items);

                // HashSet order is unspecified, so the line order in the file is not fixed.
                foreach (GameObject gameObject in all)
                {
                    ItemDrop itemDrop = gameObject.GetComponent<ItemDrop>();
                    if (itemDrop != null)
                    {
                        if (itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon || itemDrop.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Bow)
                        {
                            Plugin.log.LogWarning("Printing: " + itemDrop.name);
                            writer.WriteLine(gameObject.name);
                        }
                    }
                }
            }
        }

        public static void ExportAllProjectiles()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(Paths.ConfigPath, "ProjectileNames.txt")))
            {
                foreach (GameObject gameObject in ZNetScene.instance.m_prefabs)
                {
                    Projectile projectile = gameObject.GetComponent<Projectile>();
                    if (projectile != null)
                    {
                        Plugin.log.LogWarning("Printing: " + projectile.name);
                        writer.WriteLine(gameObject.name);
                    }
                }
            }
        }
    }
}
