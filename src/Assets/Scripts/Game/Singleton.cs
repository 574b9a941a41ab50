using UnityEngine;

/// <summary>
/// A scene's one component of type T, reachable as Instance once it has woken.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
