using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The ram's interchangeable model parts, loaded once from the "Models" assets. A part's models are
/// the prefabs named after the part followed by their id ("Horns0", "Horns1", "Face0", ...), each
/// holding a SkinnedMeshRenderer.
/// </summary>
public class ModelData
{
    public static bool IsInitialized { get; set; }
    public static ModelPartData Horns = new ModelPartData("Horns");
    public static FaceData Faces = new FaceData();

    public class ModelElement
    {
        public SkinnedMeshRenderer model;
        public bool IsOwnedByCurrentPlayer { get; set; }
    }

    public class ModelPartData
    {
        private readonly string partName;
        public List<ModelElement> modelPartElements = new List<ModelElement>();

        public ModelPartData(string partName)
        {
            this.partName = partName;
        }

        public SkinnedMeshRenderer GetModelWithId(int id)
        {
            return modelPartElements[id].model;
        }

        public void SetData(List<Object> assets)
        {
            Regex pattern = new Regex("^" + partName + @"(\d+)$");
            modelPartElements = assets.OfType<GameObject>()
                .Where(a => pattern.IsMatch(a.name))
                .OrderBy(a => int.Parse(pattern.Match(a.name).Groups[1].Value))
                .Select(a => new ModelElement { model = a.GetComponentInChildren<SkinnedMeshRenderer>(true) })
                .ToList();
        }
    }

    /// <summary>
    /// The six face parts; a face id picks the same index in each of them.
    /// </summary>
    public class FaceData : IEnumerable<ModelPartData>
    {
        public ModelPartData Eyebrows = new ModelPartData("Eyebrows");
        public ModelPartData Face = new ModelPartData("Face");
        public ModelPartData Teeth = new ModelPartData("Teeth");
        public ModelPartData RightEye = new ModelPartData("RightEye");
        public ModelPartData LeftEye = new ModelPartData("LeftEye");
        public ModelPartData Nose = new ModelPartData("Nose");

        public void SetData(List<Object> assets)
        {
            foreach (ModelPartData part in this)
            {
                part.SetData(assets);
            }
        }

        public IEnumerator<ModelPartData> GetEnumerator()
        {
            return new List<ModelPartData> { Eyebrows, Face, Teeth, RightEye, LeftEye, Nose }.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
