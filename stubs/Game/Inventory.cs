// Stand-in for the game's items and inventory: stacks of items known by their shared name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public int CountItems(string name)
    {
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (item.m_shared.m_name == name)
            {
                count += item.m_stack;
            }
        }
        return count;
    }

    /// <summary>
    /// Takes the amount across the stacks of that name, dropping the stacks it empties.
    /// </summary>
    public void RemoveItem(string name, int amount)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
        {
            if (amount > 0 && item.m_shared.m_name == name)
            {
                int taken = Math.Min(item.m_stack, amount);
                item.m_stack -= taken;
                amount -= taken;
                if (item.m_stack == 0)
                {
                    m_inventory.Remove(item);
                }
            }
        }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;

        public class SharedData
        {
            public string m_name = "";
        }
    }
}
