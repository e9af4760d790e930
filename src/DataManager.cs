/*
 * Holds a wrapping index into a list of customizable items and tracks whether the item at that
 * index is owned. Each read or write of Value recomputes IsCurrentIdOwnedByPlayer, and
 * LastAvailableID keeps the last owned index that was checked. Element 0 decides how ownership is
 * read, so the list must hold ModelElement or MaterialSet items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DataManager<T>
{
    List<T> DataContainer;
    UnityAction OnValueChanged;
    public bool IsCurrentIdOwnedByPlayer = false;
    public int LastAvailableID = 0;

    public string PlayFabFieldName { get; private set; }
    public string PlayFabTitleDataFieldName { get; private set; }

    int _value = 0;
    public int Value
    {
        get
        {
            SetCurrentObjectIdAvailability(_value);
            return _value;
        }

        set
        {
            // Out-of-range values snap to the far end: with 5 items, 5 becomes 0 and -1 becomes 4,
            // but 7 also becomes 0.
            if (value >= DataContainer.Count)
            {
                _value = 0;
            }
            else if (value < 0)
            {
                _value = DataContainer.Count - 1;
            }
            else
            {
                _value = value;
            }
            // Listeners run before the ownership flags update, so reading those fields directly
            // inside them gives the previous item's state.
            OnValueChanged?.Invoke();

            SetCurrentObjectIdAvailability(_value);
        }
    }

    public DataManager(List<T> container, UnityAction onValueChanged, string playfabFieldName, string playfabTitleDataFieldName)
    {
        DataContainer = container;
        // Runs before OnValueChanged is assigned, so construction fires no callback.
        Value = 0;
        OnValueChanged = onValueChanged;
        PlayFabFieldName = playfabFieldName;
        PlayFabTitleDataFieldName = playfabTitleDataFieldName;
    }

    public void CrementID(bool increment)
    {
        if (increment == true)
            IncrementID();
        else
            DecrementID();
    }

    public void IncrementID()
    {
        Value++;
    }
    public void DecrementID()
    {
        Value--;
    }

    private void SetCurrentObjectIdAvailability(int id)
    {
        if (!IsAvailable(_value))
        {
            IsCurrentIdOwnedByPlayer = false;
            return;
        }
        else
        {
            IsCurrentIdOwnedByPlayer = true;
            LastAvailableID = id;
        }
    }

    private bool IsAvailable(int id)
    {
        if (DataContainer[0] is ModelData.ModelElement)
        {
            if ((DataContainer[id] as ModelData.ModelElement).IsOwnedByCurrentPlayer)
                return true;
            else
                return false;
        }

        if (DataContainer[0] is MaterialData.MaterialSet)
        {
            if ((DataContainer[id] as MaterialData.MaterialSet).IsOwnedByCurrentPlayer)
                return true;
            else
                return false;
        }

        // Any other element type counts as not owned.
        Debug.LogError("Wrong Datatype in Customizable Objects Data Manager");
        return false;
    }
}
