/*
 * Holds a typed value that raises PropertyUpdatedEvent whenever SetValue assigns it, even if the
 * new value equals the old one.
 */
using UnityEngine;

[System.Serializable]
public class AchievementProperty<T>
{
    public delegate void OnPropertyUpdate();
    public event OnPropertyUpdate PropertyUpdatedEvent;

    [SerializeField]
    public string name;

    [SerializeField]
    public T value { get; private set; }

    public AchievementProperty()
    {

    }

    public AchievementProperty(T startingValue)
    {
        this.value = startingValue;    
    }

    /// <summary>
    /// Achievement types subscribe their condition checks to this event, so each call re-checks
    /// them.
    /// </summary>
    public void SetValue(T value)
    {
        this.value = value;
        InvokeUpdateEvent();
    }

    protected void InvokeUpdateEvent()
    {
        if(PropertyUpdatedEvent != null)
        {
            PropertyUpdatedEvent();
        }
    }

}
