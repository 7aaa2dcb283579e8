// Stand-in for the game's creatures and the local player: only the members the plug-ins call.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Hands the text to the message HUD.
    /// </summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance != null)
        {
            MessageHud.instance.ShowMessage(type, msg, amount, icon);
        }
    }
}

public class Humanoid : Character
{
    public Inventory m_inventory = new Inventory();
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    private readonly HashSet<string> m_shownTutorials = new HashSet<string>();

    public bool HaveSeenTutorial(string name)
    {
        return m_shownTutorials.Contains(name);
    }

    /// <summary>
    /// A tutorial not seen yet, or a forced one, is marked seen and shown.
    /// </summary>
    public void ShowTutorial(string name, bool force = false)
    {
        if (!force && HaveSeenTutorial(name))
        {
            return;
        }
        m_shownTutorials.Add(name);
        Tutorial.instance.ShowText(name);
    }
}
