using UnityEngine;

/// <summary>
/// The first instance to awake wins. Instance finds the object before its Awake has run, without
/// claiming the slot, so a first instance still sees instance == null in its own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get { return instance != null ? instance : FindObjectOfType<T>(); }
    }

    public virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }
}
