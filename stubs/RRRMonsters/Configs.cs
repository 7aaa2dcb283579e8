// Stand-in for the RRRMonsters plug-in, which RRRCore reads: its setting listing the game
// prefabs to export, bound in its own config file.
using BepInEx;
using BepInEx.Configuration;

namespace RRRMonsters
{
    [BepInPlugin("com.britera.rrrmonsters", "RRRMonsters", "0.2.0")]
    public class Plugin : BaseUnityPlugin
    {
        private void Awake()
        {
            Configs.Config_ExportExistingPrefabs = Config.Bind("Utility", "ExportExistingPrefabs", "", "Comma-separated names of game prefabs to export as custom mob JSON.");
        }
    }

    public static class Configs
    {
        public static ConfigEntry<string> Config_ExportExistingPrefabs;
    }
}
