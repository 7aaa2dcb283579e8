/*
 * Harmony postfix on rune stone item use: when the local player uses the configured item on a lore
 * stone, it removes the set amount from the inventory and summons Hugin, or otherwise shows a
 * not-enough message.
 */
using System;
using HarmonyLib;
using UnityEngine;
using static MerchantWhereabouts.Mod;

namespace MerchantWhereabouts.Patches
{
	// Add use item to summon Hugin
	[HarmonyPatch(typeof(RuneStone), nameof(RuneStone.UseItem))]
	public static class RuneStone_Patch_UseItem
	{
		public static void Postfix(RuneStone __instance, ItemDrop.ItemData item, ref bool __result)
		{
			if (Player.m_localPlayer == null)
			{
				return;
			}
			if (!__instance.m_name.Equals("$piece_lorestone"))
			{
				return;
			}
			string itemName = "$item_" + summonRavenItemName.Value;
			if (!itemName.Equals(item.m_shared.m_name))
			{
				return;
			}
			Player player = Player.m_localPlayer;
			// With the stack-only option on, only the used stack counts; otherwise all matching
			// items are totalled, e.g. stacks of 3 and 4 give 7.
			int numRavenItemTotalInInventory = useOnlyStackItems.Value ? item.m_stack : player.m_inventory.CountItems(itemName);

			if (numRavenItemTotalInInventory >= summonRavenItemAmount.Value)
			{
				player.m_inventory.RemoveItem(itemName, summonRavenItemAmount.Value);
				summonRaven(Msg.huginIntroHeader.Value);
			}
			else
			{
				player.Message(MessageHud.MessageType.TopLeft, String.Format(Msg.notEnough.Value, Mod.summonRavenItemName.Value));
			}
			// return true if use item should perform op.
			__result = true;
		}

	}
}
