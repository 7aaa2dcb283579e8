// Stand-in for the game's raven helper: it keeps, in order, and prints what it was given to say.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Raven : MonoBehaviour
{
    public class RavenText
    {
        public string m_key = "";
        public string m_topic = "";
        public string m_label = "";
        public string m_text = "";
    }

    /// <summary>
    /// Every text a raven said, in order.
    /// </summary>
    public static List<string> m_said = new List<string>();

    public string m_name = "Hugin";

    public RavenText m_currentText = new RavenText();

    public static void AddTempText(string key, string topic, string text, string label)
    {
        Say(label + ": " + text);
    }

    public void Talk()
    {
        Say(m_currentText.m_text);
    }

    private static void Say(string text)
    {
        m_said.Add(text);
        System.Console.WriteLine("[Raven] " + text);
    }

    public bool IsSpawned()
    {
        return gameObject.activeInHierarchy;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        return m_name;
    }

    /// <summary>
    /// The game's own raven takes nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        return false;
    }
}
