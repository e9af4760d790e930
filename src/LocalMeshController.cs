/*
 * Shows one model from ramObjects at a time. It tracks the visible index and copies it into
 * GameController.currentRamIndex so the choice is kept. Awake reads the saved index, hides every
 * model and shows that one. Next and previous wrap around the ends of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalMeshController : MonoBehaviour
{
    public List<GameObject> ramObjects;
    public int currentMeshIndex { get; private set; }

    bool gotResponseFromMaster = false;

    private void Awake()
    {
        currentMeshIndex = Singleton<GameController>.Instance.currentRamIndex;
        ChangeModel(true);
    }

    private int GetNextModelIndex(int currentIndex)
    {
        // Wraps forward. With three models, index 2 becomes 0.
        return (currentIndex == ramObjects.Count - 1) ? 0 : currentIndex + 1;
    }

    private int GetPreviousModelIndex(int currentIndex)
    {
        // Wraps backward. Index 0 becomes Count - 1, so with three models it becomes 2.
        return (currentIndex == 0) ? ramObjects.Count - 1 : currentIndex - 1;
    }

    public void ChangeModelToNext()
    {
        ChangeModelToIndex(GetNextModelIndex(currentMeshIndex));
    }

    public void ChangeModelToPrevious()
    {
        ChangeModelToIndex(GetPreviousModelIndex(currentMeshIndex));
    }

    public void ChangeModelToIndex(int index)
    {
        // Hides the old model while currentMeshIndex still points at it.
        ramObjects[currentMeshIndex].SetActive(false);
        currentMeshIndex = index;
        Singleton<GameController>.Instance.currentRamIndex = index;
        ChangeModel();
    }

    private void ChangeModel(bool disableAll = false)
    {
        if (disableAll)
        {
            foreach (GameObject rams in ramObjects)
            {
                rams.SetActive(false);
            }
        }

    
        SetVisibility(true);
    }

    public void SetVisibility(bool isVisible)
    {
        ramObjects[currentMeshIndex].SetActive(isVisible);
        // Clears any pending "running" trigger, so a newly shown model does not start running from
        // a stale trigger.
        ramObjects[currentMeshIndex].GetComponent<Animator>().ResetTrigger("running");
    }

}
