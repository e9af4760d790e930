using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ram's colour sets (material set id = index), loaded once. AddData throws a
/// NullReferenceException for a set with a missing material: that is how the loader learns it has
/// read the last set.
/// </summary>
public class MaterialData
{
    public static bool IsInitialized { get; set; }
    public static List<MaterialSet> MaterialSets = new List<MaterialSet>();

    public class MaterialSet
    {
        public Material Wool, Legs, Horns, Body, Eyebrows, Face;
        public bool IsOwnedByCurrentPlayer { get; set; }
    }

    public void AddData(Material wool, Material legs, Material horns, Material body, Material eyebrows, Material face, int id)
    {
        if (wool == null || legs == null || horns == null || body == null || eyebrows == null || face == null)
        {
            throw new NullReferenceException("Material set " + id + " is missing a material.");
        }
        MaterialSets.Add(new MaterialSet { Wool = wool, Legs = legs, Horns = horns, Body = body, Eyebrows = eyebrows, Face = face });
    }

    public MaterialSet GetMaterialSetWithId(int id)
    {
        return MaterialSets[id];
    }
}
