// Stand-in for the ModConfigEnforcer plug-in, which syncs the host's config to clients: mods and
// their variables register here; the host writes them into a package and a client reads it back.
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;

namespace ModConfigEnforcer
{
    public interface IConfigVariable
    {
        string GetName();
        bool LocalOnly();
        object GetValue();
        void SetValue(object o);
        Type GetValueType();
        void Serialize(ZPackage zpg);
        bool Deserialize(ZPackage zpg);
    }

    [BepInPlugin("pfhoenix.modconfigenforcer", "ModConfigEnforcer", "4.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Unloading the plug-in drops what was registered with it.
        /// </summary>
        private void OnDestroy()
        {
            ConfigManager.Mods.Clear();
        }
    }

    public static class ConfigManager
    {
        internal class Mod
        {
            public ConfigFile ConfigFile;
            public Action ConfigReceived;
            public readonly List<IConfigVariable> Variables = new List<IConfigVariable>();
        }

        internal static readonly Dictionary<string, Mod> Mods = new Dictionary<string, Mod>();

        public static void RegisterMod(string modName, ConfigFile configFile, Action configReceived = null)
        {
            Mods[modName] = new Mod { ConfigFile = configFile, ConfigReceived = configReceived };
        }

        public static void RegisterModConfigVariable(string modName, IConfigVariable cv)
        {
            Mods[modName].Variables.Add(cv);
        }

        /// <summary>
        /// Writes a list of strings: its count, then each string.
        /// </summary>
        public static void FillZPackage(ZPackage pkg, object o)
        {
            List<string> list = (List<string>)o;
            pkg.Write(list.Count);
            foreach (string item in list)
            {
                pkg.Write(item);
            }
        }

        /// <summary>
        /// The host's part: every registered variable that is not local, each through its own
        /// Serialize.
        /// </summary>
        public static void SerializeConfigs(ZPackage pkg)
        {
            foreach (Mod mod in Mods.Values)
            {
                foreach (IConfigVariable variable in mod.Variables)
                {
                    if (!variable.LocalOnly())
                    {
                        variable.Serialize(pkg);
                    }
                }
            }
        }

        /// <summary>
        /// A client's part: reads each variable back, then tells each mod its configs arrived.
        /// </summary>
        public static void DeserializeConfigs(ZPackage pkg)
        {
            foreach (Mod mod in Mods.Values)
            {
                foreach (IConfigVariable variable in mod.Variables)
                {
                    if (!variable.LocalOnly() && !variable.Deserialize(pkg))
                    {
                        variable.SetValue(ReadValue(pkg, variable.GetValueType()));
                    }
                }
            }
            foreach (Mod mod in Mods.Values)
            {
                mod.ConfigReceived?.Invoke();
            }
        }

        private static object ReadValue(ZPackage pkg, Type type)
        {
            if (type != typeof(List<string>))
            {
                throw new NotSupportedException("Unsupported config type " + type);
            }
            List<string> list = new List<string>();
            for (int count = pkg.ReadInt(); count > 0; count--)
            {
                list.Add(pkg.ReadString());
            }
            return list;
        }
    }
}
