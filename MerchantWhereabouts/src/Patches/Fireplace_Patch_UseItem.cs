/*
 * Lets the player summon the raven by using the configured summon item on a fire. The fire
 * qualifies when campFireSummonEnabled is on, for any fireplace, or when bonfireSummonEnabled is
 * on and the object's name contains "bonfire". Twice summonRavenItemAmount is consumed, the
 * irritated texts are shown, and __result is set to true so the game treats the item as used.
 */
using HarmonyLib;
using System;
using System.Linq;

namespace MerchantWhereabouts.Patches
{
    [HarmonyPatch(typeof(Fireplace), "UseItem")]
    public class Fireplace_Patch_UseItem
    {
        public static void Postfix(Fireplace __instance, ItemDrop.ItemData item, ref bool __result)
        {
            if (Mod.campFireSummonEnabled.Value || (Mod.bonfireSummonEnabled.Value &&  __instance.ToString().ToLower().Contains("bonfire")))
            {
                var itemName = "$item_" + Mod.summonRavenItemName.Value;
                if (!itemName.Equals(item.m_shared.m_name))
                    return;
                Player localPlayer = Player.m_localPlayer;
                // With useOnlyStackItems on, only the used stack counts. For example, with amount
                // 5 the cost is 10, and a stack of 8 fails even if the inventory holds 20 in
                // total.
                int itemAmount = Mod.useOnlyStackItems.Value ? item.m_stack : localPlayer.m_inventory.CountItems(itemName);
                var needAmount = Mod.summonRavenItemAmount.Value * 2;
                if (itemAmount >= needAmount)
                {
                    // Removal is by item name across the whole inventory, not only from the used
                    // stack.
                    localPlayer.m_inventory.RemoveItem(itemName, needAmount);
                    Player.m_localPlayer.Message(MessageHud.MessageType.Center, String.Format(Msg.burnedAtBonfire.Value, item.m_shared.m_name));
                    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, Msg.huginIrritatedSummoned.Value);
                    Mod.summonRaven(Msg.huginIntroIrritatedHeader.Value);
                    __result = true;
                }
            } 
        }
    }

}
