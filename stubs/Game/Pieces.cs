// Stand-in for the game's rune stones and fires: only the members the plug-ins call or patch.
using System.Runtime.CompilerServices;
using UnityEngine;

public class RuneStone : MonoBehaviour
{
    public string m_name = "";
    public string m_text = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        return m_name + "\n[E] Read";
    }

    /// <summary>
    /// Shows the stone's text to the reader.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold)
        {
            return false;
        }
        character.Message(MessageHud.MessageType.Center, m_text);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        return false;
    }
}

public class Fireplace : MonoBehaviour
{
    public ItemDrop m_fuelItem;
    public int m_fuel;

    /// <summary>
    /// Takes one of its fuel item from the user; anything else is refused.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        if (m_fuelItem == null || item.m_shared.m_name != m_fuelItem.m_itemData.m_shared.m_name)
        {
            return false;
        }
        user.m_inventory.RemoveItem(item.m_shared.m_name, 1);
        m_fuel++;
        return true;
    }
}
