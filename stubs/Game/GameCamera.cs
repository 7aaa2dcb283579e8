// Stand-in for the game's camera controller: only the instance it registers when it wakes.
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;

    private void Awake()
    {
        instance = this;
    }
}
