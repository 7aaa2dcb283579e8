using System.Linq;
using System.Reflection;
using UnityEngine;

namespace RRRCore
{
    // A weird prefab-cloning solution I came up with. Helps other things work better.
    public static class RRRReplaceRefHandler
    {
        // Tag for 'name' of prefab to swap for prefab by name ref.
        // Example: "_RRR_REPLACEREF_vfx_blood_generic" will resolve to vfx_blood_generic gameObject.
        private const string TAG_REPLACE_REF = "_RRR_REPLACEREF_";
        
        // Tag for 'name' of prefab to swap by path ref.
        // Example: "_RRR_REPLACEPATH_Coalpile@Humanoid@m_deathEffects@2" will resolve to the prefab of EffectData
        // located at index 2 in m_deathEffects of Humanoid of Coalpile.
        private const string TAG_REPLACE_PATH = "_RRR_REPLACEPATH_";
        /// <summary>
        /// Splits a path tag into its four parts, so prefab, component and field names can never
        /// contain '@'.
        /// </summary>
        private const char PATH_DELIMITER = '@';

        /// <summary>
        /// Walks every MonoBehaviour on the object and its children, swapping tagged placeholder
        /// prefabs in effect lists, character drops and item attacks for the game prefabs they
        /// name. Returns the same object it was given.
        /// </summary>
        public static GameObject ProcessReplaceRefs(GameObject go)
        {
            foreach(MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                // Run on every behaviour, not only the ones handled below, so any public
                // EffectList field is covered.
                ReplaceRefAllEffectLists(mb);
                
                if (mb is CharacterDrop cd)
                {
                    cd.m_drops.ForEach(delegate (CharacterDrop.Drop d)
                    {
                        if (Util.IsNotNull(d) && Util.IsNotNull(d.m_prefab))
                        {
                            d.m_prefab = TryReplaceRef(d.m_prefab);
                        }
                    });
                }

                if (mb is ItemDrop id)
                {
                    // Item effects sit on the shared data and on both attacks rather than on the
                    // ItemDrop itself, so those objects are scanned separately.
                    ReplaceRefAllEffectLists(id.m_itemData.m_shared);

                    ReplaceRefAllEffectLists(id.m_itemData.m_shared.m_attack);
                    ReplaceRefAllEffectLists(id.m_itemData.m_shared.m_secondaryAttack);
                }
            }

            return go;
        }

        /// <summary>
        /// Only public instance fields typed exactly as EffectList are replaced; subclasses and
        /// properties are skipped.
        /// </summary>
        private static void ReplaceRefAllEffectLists(object obj)
        {
            foreach (FieldInfo fi in obj.GetType().GetFields())
            {
                if (fi.FieldType == typeof(EffectList))
                {
                    fi.SetValue(obj, ReplaceRefEffectList((EffectList)fi.GetValue(obj)));
                }
            }
        }

        // Passing an EffectList here will replace any ref/path prefab names with reference prefabs if found.
        private static EffectList ReplaceRefEffectList(this EffectList effectList)
        {
            // An EffectList whose m_effectPrefabs is null would throw here.
            for (int effectIndex = 0; effectIndex < effectList.m_effectPrefabs.Length; effectIndex++)
            {
                GameObject prefab = effectList.m_effectPrefabs[effectIndex].m_prefab;

                if (prefab != null)
                {
                    // An unresolved tag yields null, so the effect entry ends up with no prefab
                    // rather than the placeholder.
                    effectList.m_effectPrefabs[effectIndex].m_prefab = TryReplaceRef(prefab);
                }
            }

            return effectList;
        }

        private static GameObject TryReplaceRef(GameObject gameObject)
        {
            if (gameObject.name.StartsWith(TAG_REPLACE_REF))
            {
                return ReplaceRef(gameObject);
            }
            else if (gameObject.name.StartsWith(TAG_REPLACE_PATH))
            {
                return ReplacePath(gameObject);
            }
            else
            {
                return gameObject;
            }
        }

        /// <summary>
        /// Looks up the name after the tag, e.g. "_RRR_REPLACEREF_vfx_blood_generic" becomes a
        /// lookup of "vfx_blood_generic".
        /// </summary>
        private static GameObject ReplaceRef(GameObject replaceRef)
        {
            return GetRef(replaceRef.name.Substring(TAG_REPLACE_REF.Length));
        }

        // Use this format! Example: "_RRR_REPLACEPATH_Player@Humanoid@m_waterEffects@3"
        // 0: Name of referenced game prefab.
        // 1: Type of component to obtain from game prefab.
        // 2: Name of field to obtain from component.
        // 3: Index of prefab ref contained in a list in the previously acquired field.
        // Data entries are split by '@'.
        private static GameObject ReplacePath(GameObject replaceRef)
        {
            string[] path = replaceRef.name.Substring(TAG_REPLACE_PATH.Length).Split(PATH_DELIMITER);
            // Any count of parts other than four gives null.
            if (path.Length == 4)
            {
                GameObject prefab = GetRef(path[0]);
                if (prefab == null)
                {
                    return null;
                }

                MonoBehaviour component;
                switch (path[1])
                {
                    // Humanoid is the only component type this accepts; any other name gives null.
                    case "Humanoid":
                        component = prefab.GetComponent<Humanoid>();
                        break;
                    default:
                        return null;
                }

                // A referenced prefab with no Humanoid leaves component null, and this line would
                // then throw.
                FieldInfo field = component.GetType().GetFields().FirstOrDefault(fi => fi.Name == path[2]);
                if (field == null || field.FieldType != typeof(EffectList))
                {
                    return null;
                }

                if (int.TryParse(path[3], out int arrIndex))
                {
                    // The index is not range-checked, so a value outside the list throws instead
                    // of returning null.
                    return ((EffectList)field.GetValue(component)).m_effectPrefabs[arrIndex].m_prefab;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Checks ZNetScene before ObjectDB, so when both hold the same name the ZNetScene prefab
        /// wins. Logs an error and returns null when neither has it.
        /// </summary>
        private static GameObject GetRef(string prefabName)
        {
            GameObject prefab = ZNetScene.instance.GetPrefab(prefabName);
            if (prefab == null)
            {
                prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            }
            if (prefab == null)
            {
                Plugin.log.LogError("Invalid ref '" + prefabName + "'");
                return null;
            }

            return prefab;
        }

        // If an audio source doesn't have an AMG, use a vanilla one if possible. Should prevent console spam.
        internal static void TryFixSfxAudioMixerGroup(GameObject gameObject)
        {
            AudioSource audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource != null && audioSource.outputAudioMixerGroup == null)
            {
                // Borrows the mixer group of a stock sound prefab; this only works once that
                // prefab can be found.
                GameObject vanillaPrefab = RRRLateLoadPrefabs.FindName("sfx_neck_death");
                if (Util.IsNotNull(vanillaPrefab))
                {
                    audioSource.outputAudioMixerGroup = vanillaPrefab.GetComponent<AudioSource>().outputAudioMixerGroup;
                }
                else
                {
                    Plugin.log.LogWarning("Couldn't find stock game sound to fix Audio Mixer Group.");
                }
            }
        }
    }
}
