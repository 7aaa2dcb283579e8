/*
 * Turns handing an item to the raven into a trade. The item's name is looked up in Mod.targets. A
 * matching item with enough copies pays for a direction tip. Too few copies get a refusal listing
 * the offers. Carrot seeds are eaten with a visual effect, and any other item is declined. In each
 * of these cases __result is set to true, so the game treats the item as used; only a missing
 * local player exits earlier. A second patch appends a hint to the raven's hover text.
 */
using HarmonyLib;
using System;
using UnityEngine;

namespace MerchantWhereabouts.Patches
{
    [HarmonyPatch(typeof(Raven), "UseItem")]
    public static class Raven_Patch_UseItem
    {
        public static void Postfix(Raven __instance, ItemDrop.ItemData item, ref bool __result)
        {
            if (Player.m_localPlayer == null)
                return;
            Player localPlayer = Player.m_localPlayer;
            var itemName = item.m_shared.m_name;
            if (!Mod.targets.TryGetValue(itemName, out var target))
            {
                // A fixed item name, independent of summonRavenItemName.
                if (itemName.Equals("$item_carrotseeds"))
                {
                    __instance.m_currentText.m_text = String.Format(Msg.ravenFed.Value, Mod.availableTips());
                    localPlayer.m_inventory.RemoveItem(itemName, 1);
                    GameObject effect = ZNetScene.instance.GetPrefab("fx_creature_tamed");
                    // The effect prefab may not exist in the scene, so it is spawned only when
                    // found.
                    if (effect != null)
                        UnityEngine.Object.Instantiate(effect, __instance.transform.position, Quaternion.identity);
                }
                else
                {
                    __instance.m_currentText.m_text = String.Format(Msg.ravenNotInterested.Value, itemName, Mod.availableTips());
                }
                __instance.Talk();
            }
            else
            {
                // The same counting rule as the fireplace patch: the used stack or the whole
                // inventory.
                var itemAmount = Mod.useOnlyStackItems.Value ? item.m_stack : localPlayer.m_inventory.CountItems(itemName);
                if (itemAmount >= target.itemPriceAmount)
                {
                    localPlayer.m_inventory.RemoveItem(itemName, target.itemPriceAmount);

                    // target.name is the config segment, used as the location name to search for
                    // nearest the player.
                    TargetDirection direction = TargetDirection.getFor(target.name);

                    // {0} receives the internal item name, for example "$item_amber", not the
                    // readable one.
                    __instance.m_currentText.m_text = String.Format(Msg.ravenDealAccepted.Value, itemName, direction.toLocationTip(target.readableName));
                    __instance.Talk();
                }
                else
                {
                    __instance.m_currentText.m_text = String.Format(Msg.ravenDealNotEnough.Value, itemName, Mod.availableTips());
                    __instance.Talk();
                }
            }
            __result = true;

        }

    }
    [HarmonyPatch(typeof(Raven), "GetHoverText")]
    public static class Raven_Patch_GetHoverText
    {
        public static void Postfix(Raven __instance, ref string __result)
        {
            // The hint is added only while the raven is spawned and the hover option is enabled.
            if (__instance.IsSpawned() && Mod.hoverTextTipEnabled.Value)
                __result = __result+"\n[<color=yellow><b>1-8</b></color>] <color=#b6d7a8>Give something to Hugin</color>";
        }
    }
}
