/*
 * Turns chest-content ids into newly instantiated GameObjects. Ids listed in chestContents yield a
 * copy of their prefab. Ids found in ColorManager.indexedColors yield a copy of colorObject set to
 * that color. Any other id yields null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PlayfabItemMapper : Singleton<PlayfabItemMapper>
{
    public GameObject colorObject;
    public List<ChestContent> chestContents = new List<ChestContent>();
    private Dictionary<string, GameObject> chestContentsDictionary = new Dictionary<string, GameObject>();

    private void Start()
    {
        foreach (var content in chestContents)
        {
            // Dictionary.Add throws on a duplicate id, which stops the loop and leaves later
            // entries unmapped.
            chestContentsDictionary.Add(content.id, content.prefab);
        }
    }

    public GameObject GetChestContent(string id)
    {
        // A prefab mapping takes precedence when an id is also a color key.
        if (chestContentsDictionary.ContainsKey(id))
        {
            return Instantiate(chestContentsDictionary[id]);
        }

        if (ColorManager.indexedColors.ContainsKey(id))
        {
            GameObject colorPrefab = Instantiate(colorObject);
            colorPrefab.GetComponent<ColorItemController>().SetColor(id);
            return colorPrefab;
        }

        return null;
    }
}

[System.Serializable]
public class ChestContent
{
    public string id;
    public GameObject prefab;
}
