// Stand-in for the game's message HUD, tutorial list and console: each keeps, in order, and
// prints what it shows.
using System.Collections.Generic;
using UnityEngine;

public class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    public static MessageHud instance;

    public List<(MessageType type, string text)> m_shown = new List<(MessageType type, string text)>();

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_shown.Add((type, text));
        System.Console.WriteLine("[Message " + type + "] " + text);
    }
}

public class Tutorial : MonoBehaviour
{
    public class TutorialText
    {
        public string m_name;
        public string m_label;
        public string m_topic;
        public string m_text;
    }

    public static Tutorial instance;

    public List<TutorialText> m_texts = new List<TutorialText>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Hands the named text to the ravens to say.
    /// </summary>
    public void ShowText(string name)
    {
        TutorialText text = m_texts.Find(t => t.m_name == name);
        if (text != null)
        {
            Raven.AddTempText(text.m_name, text.m_topic, text.m_text, text.m_label);
        }
    }
}

public class Console : MonoBehaviour
{
    public class InputField
    {
        public string text = "";
    }

    public static Console instance;

    public InputField m_input = new InputField();

    public List<string> m_chatBuffer = new List<string>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Echoes the typed line; the game's own commands are not rebuilt.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InputText()
    {
        Print(m_input.text);
    }

    public void Print(string text)
    {
        m_chatBuffer.Add(text);
        System.Console.WriteLine("[Console] " + text);
    }
}
