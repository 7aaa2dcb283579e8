// Stand-in for the game's world: its locations, its registries of network prefabs and items,
// and the network's server state and packages.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ZoneSystem : MonoBehaviour
{
    public class ZoneLocation
    {
        public string m_prefabName;
    }

    public struct LocationInstance
    {
        public ZoneLocation m_location;
        public Vector3 m_position;
    }

    public static ZoneSystem instance;

    public Dictionary<Vector2i, LocationInstance> m_locationInstances = new Dictionary<Vector2i, LocationInstance>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The nearest instance of the named location; false and a default instance when none.
    /// </summary>
    public bool FindClosestLocation(string name, Vector3 point, out LocationInstance closest)
    {
        closest = default;
        bool found = false;
        float best = float.MaxValue;
        foreach (LocationInstance location in m_locationInstances.Values)
        {
            float distance = Vector3.Distance(location.m_position, point);
            if (location.m_location.m_prefabName == name && distance < best)
            {
                best = distance;
                closest = location;
                found = true;
            }
        }
        return found;
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    /// <summary>
    /// Indexes its prefabs by the stable hash of their names.
    /// </summary>
    private void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs)
        {
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    public GameObject GetPrefab(string name)
    {
        m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab);
        return prefab;
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        UpdateItemHashes();
    }

    /// <summary>
    /// Takes the other database's items, as the game does for the menu's copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        UpdateItemHashes();
    }

    public void UpdateItemHashes()
    {
        m_itemByHash.Clear();
        foreach (GameObject item in m_items)
        {
            m_itemByHash[item.name.GetStableHashCode()] = item;
        }
    }

    public GameObject GetItemPrefab(string name)
    {
        m_itemByHash.TryGetValue(name.GetStableHashCode(), out GameObject item);
        return item;
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    public bool m_isServer = true;
    public bool m_isDedicated;

    private void Awake()
    {
        instance = this;
    }

    public bool IsServer()
    {
        return m_isServer;
    }

    public bool IsDedicated()
    {
        return m_isDedicated;
    }
}

/// <summary>
/// A network package: ints and strings written to and read back from a byte buffer.
/// </summary>
public class ZPackage
{
    private readonly MemoryStream m_stream;
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage() : this(new byte[0])
    {
    }

    public ZPackage(byte[] data)
    {
        m_stream = new MemoryStream();
        m_stream.Write(data, 0, data.Length);
        m_stream.Position = 0;
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public void Write(int data)
    {
        m_writer.Write(data);
    }

    public void Write(string data)
    {
        m_writer.Write(data);
    }

    public int ReadInt()
    {
        return m_reader.ReadInt32();
    }

    public string ReadString()
    {
        return m_reader.ReadString();
    }

    public byte[] GetArray()
    {
        return m_stream.ToArray();
    }
}

public static class StringExtensionMethods
{
    /// <summary>
    /// A hash that is the same in every run (FNV-1a over the characters).
    /// </summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
