using BepInEx.Bootstrap;
using fastJSON;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace RRRCore
{
    /// <summary>
    /// Small helpers shared by the loaders, the mob data and the exports.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Plain JSON: no type extensions, null values kept so a round trip keeps them null.
        /// </summary>
        public static readonly JSONParameters JsonParameters = new JSONParameters
        {
            UseExtensions = false,
            SerializeNullValues = true,
            UseEscapedUnicode = false
        };

        public static bool DoesPluginExist(string guid)
        {
            return Chainloader.PluginInfos.ContainsKey(guid);
        }

        public static bool IsGameInMainScene()
        {
            return SceneManager.GetActiveScene().name == "main";
        }

        /// <summary>
        /// Engine objects count as null once destroyed, as the engine compares them.
        /// </summary>
        public static bool IsNotNull(object obj)
        {
            return obj is UnityEngine.Object engineObject ? engineObject != null : obj != null;
        }

        public static bool NonEmpty(string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        public static bool NonEmpty<T>(ICollection<T> collection)
        {
            return collection != null && collection.Count > 0;
        }

        /// <summary>
        /// Scales the combat damage kinds by one factor so they add up to total (all of it to
        /// blunt when they add up to 0), and sets chop and pickaxe to the given values.
        /// </summary>
        public static void RetuneDamage(ref HitData.DamageTypes damages, float total, float chop, float pickaxe)
        {
            float sum = damages.m_damage + damages.m_blunt + damages.m_slash + damages.m_pierce + damages.m_fire + damages.m_frost + damages.m_lightning + damages.m_poison + damages.m_spirit;
            if (sum == 0)
            {
                damages.m_blunt = total;
            }
            else
            {
                float factor = total / sum;
                damages.m_damage *= factor;
                damages.m_blunt *= factor;
                damages.m_slash *= factor;
                damages.m_pierce *= factor;
                damages.m_fire *= factor;
                damages.m_frost *= factor;
                damages.m_lightning *= factor;
                damages.m_poison *= factor;
                damages.m_spirit *= factor;
            }
            damages.m_chop = chop;
            damages.m_pickaxe = pickaxe;
        }

        /// <summary>
        /// For example "Sword@swing@arrow" split on "@" gives ("Sword", "swing@arrow").
        /// </summary>
        public static (string, string) SplitOnFirst(string text, string separator)
        {
            if (text == null)
            {
                return (null, null);
            }
            int index = text.IndexOf(separator);
            if (index < 0)
            {
                return (text, null);
            }
            return (text.Substring(0, index), text.Substring(index + separator.Length));
        }
    }
}
