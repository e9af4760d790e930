using UnityEngine;

/// <summary>
/// Keeps the first instance of T to run Awake as the static Instance, and removes any later
/// duplicates with PhotonNetwork.Destroy.
/// </summary>
public class PunBehaviourSingleton<T> : Photon.PunBehaviour where T : Component
{

    public static T Instance { get; private set; }


    public virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = this as T;
        }
        else
        {
            PhotonNetwork.Destroy(this.gameObject);
        }   
    }
}
