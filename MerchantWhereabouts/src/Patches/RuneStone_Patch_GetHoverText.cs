/*
 * Harmony postfix that appends a coloured hint, naming the configured summoning item, to every
 * rune stone's hover text while the hover-tip setting is on.
 */
using HarmonyLib;
using static MerchantWhereabouts.Mod;

namespace MerchantWhereabouts.Patches
{
	// Add hover hint for summoning Hugin
	[HarmonyPatch(typeof(RuneStone), nameof(RuneStone.GetHoverText))]
	public static class RuneStone_Patch_GetHoverText
	{
		public static void Postfix(RuneStone __instance, ref string __result)
		{
			if (hoverTextTipEnabled.Value)
				__result += $"\n[<color=yellow><b>1-8</b></color>] <color=#b6d7a8>Use {summonRavenItemName.Value} to call Hugin</color>";
		}
	}
}
