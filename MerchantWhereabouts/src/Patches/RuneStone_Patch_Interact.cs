/*
 * When a lore stone is used, shows the raven tutorial once per player, filled with the summon
 * price and the current offer list.
 */
using HarmonyLib;

namespace MerchantWhereabouts.Patches
{
    [HarmonyPatch(typeof(RuneStone), "Interact")]
    public class RuneStone_Patch_Interact
    {
        public static void Postfix(RuneStone __instance, Humanoid character, bool hold)
        {
            if (Player.m_localPlayer == null)
                return;

            if (!__instance.m_name.Equals("$piece_lorestone"))
                return;
            const string messageName = "merchantLocTutorial";
            // An "s" is appended to the item name when the amount is above 1.
            if (!Player.m_localPlayer.HaveSeenTutorial(messageName))
                Mod.sendRavenMessage(messageName, string.Format(Msg.tutorial.Value, Mod.summonRavenItemAmount.Value, Mod.summonRavenItemAmount.Value > 1 ? Mod.summonRavenItemName.Value+ "s" : Mod.summonRavenItemName.Value, Mod.availableTips()));
        }
    }
}
