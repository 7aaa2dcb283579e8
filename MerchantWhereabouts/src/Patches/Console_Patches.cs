/*
 * Adds a "findpos <text>" console command for finding world locations whose prefab name contains
 * the given text. The Postfix runs after the console's own handling of every entered line and
 * returns unless the line starts with "findpos" in any letter case. It lists matching location
 * instances nearest first, at most six, then the distinct matching prefab names in alphabetical
 * order, then the single closest match. findClosestMatchingLocation decides whether anything
 * matched and supplies that closest instance.
 */
using HarmonyLib;
using System;
using System.Linq;
using UnityEngine;

namespace MerchantWhereabouts.Patches
{
    [HarmonyPatch(typeof(Console), "InputText")]
    public static class Console_Patches
    {
        public static void Postfix(Console __instance)
        {
            if (Player.m_localPlayer == null || !__instance.m_input.text.ToLower().StartsWith("findpos"))
                return;
            Vector3 playerpos3d = Player.m_localPlayer.transform.position;
            // Height is dropped, so sorting uses map distance only.
            Vector2 playerpos2d = new Vector2(playerpos3d.x, playerpos3d.z);


            // Assumes one separator after "findpos"; typing just "findpos" searches for "" as
            // "findpos " does, so every location matches.
            var findArg = __instance.m_input.text.Substring(Math.Min("findpos".Length + 1, __instance.m_input.text.Length));
            if (findClosestMatchingLocation(findArg.ToLower(), playerpos3d, out var targetLocation))
            {
                var locations = ZoneSystem.instance.m_locationInstances.Values;

                // Case-insensitive substring match on the prefab name, ordered by 2D distance from
                // the player.
                var sortedInstances =
                locations
                .Where(item => item.m_location.m_prefabName.ToLower().Contains(findArg.ToLower()))
                .OrderBy(instance => Vector2.Distance(playerpos2d, new Vector2(instance.m_position.x, instance.m_position.z)));

                // Prefab names, not instances, are deduplicated and sorted, then joined into one
                // string.
                var distinctLocationNames =
                    locations.Select(li => li.m_location.m_prefabName)
                    .Where(item => item.ToLower().Contains(findArg.ToLower()))
                    .Distinct()
                    .OrderBy(name => name)
                    .Join();

                int count = 0;
                foreach (var locationInstance in sortedInstances)
                {
                    count++;
                    Console.instance.Print(locationInstance.m_location.m_prefabName + " to " + locationInstance.m_position.ToString() + " " + TargetDirection.getFor(locationInstance).ToShortLocationTip() + "m");
                    // Count is checked after printing, so up to six entries are listed, and
                    // "...and more..." follows only when more match.
                    if (count > 5 && count < sortedInstances.Count())
                    {
                        Console.instance.Print("...and more...");
                        break;
                    }
                }
                Console.instance.Print("distinctLocationNames: " + distinctLocationNames);
                // Direction and distance here are recomputed through TargetDirection.getFor from
                // the full prefab name.
                Console.instance.Print("closest "+ targetLocation.m_location.m_prefabName+" to the "+TargetDirection.getFor(targetLocation.m_location.m_prefabName).ToShortLocationTip() + "m");
            }else
                Console.instance.Print("no results");

        }
        /// <summary>
        /// Linear scan for the nearest instance whose lowercased prefab name contains name, so the
        /// caller must pass name already lowercased. Distance is the full 3D one. min starts at
        /// 999999, so nothing farther is ever chosen. With no match the result is false and closest
        /// is a blank instance.
        /// </summary>
        public static bool findClosestMatchingLocation(string name, Vector3 point, out ZoneSystem.LocationInstance closest)
        {
            var min = 999999.0f;
            closest = new ZoneSystem.LocationInstance();
            var result = false;
            foreach (ZoneSystem.LocationInstance locationInstance in ZoneSystem.instance.m_locationInstances.Values)
            {
                var distance = Vector3.Distance(locationInstance.m_position, point);
                if (locationInstance.m_location.m_prefabName.ToLower().Contains(name) && distance < min)
                {
                    min = distance;
                    closest = locationInstance;
                    result = true;
                }
            }
            return result;
        }
    }
}
