// Stand-in for the game's world: its locations and its registry of network prefabs.
using System.Collections.Generic;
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
