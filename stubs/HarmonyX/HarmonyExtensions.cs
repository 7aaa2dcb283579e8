// Stand-in for the two members that the loader's own Harmony build adds to Harmony; they hand on
// to the real Lib.Harmony.
using System;
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        extension(Harmony harmony)
        {
            /// <summary>
            /// Removes only the patches made under this instance's id.
            /// </summary>
            public void UnpatchSelf()
            {
                harmony.UnpatchAll(harmony.Id);
            }

            public static Harmony CreateAndPatchAll(Assembly assembly)
            {
                Harmony created = new Harmony(Guid.NewGuid().ToString());
                created.PatchAll(assembly);
                return created;
            }
        }
    }
}
