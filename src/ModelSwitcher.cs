/*
 * Swaps the meshes and materials of a character's placeholder renderers between variants loaded
 * from Resources. On Awake it creates fresh ModelData and MaterialData containers, fills the horn
 * and face parts from GameObjects under PathToModels and the material sets from numbered
 * MaterialSets folders, and uses IsInitialized flags to skip those loads when they have already
 * run. It then builds three DataManager instances whose callbacks reapply the selected horns, face
 * or material set. Every mesh swap also reapplies the current material set, so the material
 * manager has to exist before the horn and face callbacks run. SetModel, also callable on every
 * client through a Photon RPC, checks the ids and stores them in the managers, and saving pushes
 * them to PF_PlayerData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModelSwitcher : MonoBehaviour
{
    static ModelData _RamData;
    static MaterialData _RamMaterialData;
    
    /// <summary>
    /// Renderers on the character whose mesh and materials are overwritten. Legs and Face get two
    /// material slots in SwitchMaterial; all the others get one.
    /// </summary>
    [SerializeField]
    private SkinnedMeshRenderer HornPlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer BrewPlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer FacePlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer TeethPlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer RightEyePlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer LeftEyePlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer NosePlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer WoolPlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer LegsPlaceholder;
    [SerializeField]
    private SkinnedMeshRenderer BodyPlaceholder;

    /// <summary>
    /// Each manager's Value is used as an index into its element list. InitializeDataManagers
    /// replaces all three in Awake.
    /// </summary>
    public DataManager<ModelData.ModelElement> currentHornsId;
    public DataManager<ModelData.ModelElement> currentFaceId;
    public DataManager<MaterialData.MaterialSet> currentMaterialSetId;

    public string PathToModels = "Models";

    /// <summary>
    /// Awake assigns new instances to these on every call, so the ModelSwitcher that woke most
    /// recently owns the shared references.
    /// </summary>
    public static ModelData RamData { get; private set; }
    public static MaterialData RamMaterialData { get; private set; }
    
    public int callbackOrder { get { return 0; } }

    private void Awake()
    {
        Initialize();
    }

    private void GetMaterialData()
    {
        if (MaterialData.IsInitialized)
            return;

        // Sets are read from consecutive folders 0, 1, 2 and so on, each holding six materials
        // with fixed names.
        string pathToMaterialData = "MaterialSets/";

        int i = 0;
        while (true)
        {
            try
            {
                Material wool = Resources.Load<Material>(pathToMaterialData + i + "/Wool");
                Material legs = Resources.Load<Material>(pathToMaterialData + i + "/Legs");
                Material horns = Resources.Load<Material>(pathToMaterialData + i + "/Horns");
                Material body = Resources.Load<Material>(pathToMaterialData + i + "/Body");
                Material brew = Resources.Load<Material>(pathToMaterialData + i + "/Eyebrows");
                Material face = Resources.Load<Material>(pathToMaterialData + i + "/Face");

                // The loop ends only when this block throws NullReferenceException, which also
                // marks the data initialized. Any other exception type escapes the loop and Awake.
                RamMaterialData.AddData(wool, legs, horns, body, brew, face, i);
            }
            catch (System.NullReferenceException)
            {
                MaterialData.IsInitialized = true;
                break;
            }
            i++;
        }

    }

    private void ListAvailableAllFaces()
    {
        // The eyebrows list stands in for the face count, and each face id indexes every face
        // part.
        for (int i = 0; i < ModelData.Faces.Eyebrows.modelPartElements.Count; i++)
        {
            if (ModelData.Faces.Eyebrows.modelPartElements[i].IsOwnedByCurrentPlayer)
                Debug.Log("Face with id: " + i + " is available!");
            else
                Debug.Log("Face with id: " + i + " is unavailable!");
        }
    }

    public void SetObjectsStatus()
    {
        foreach (int id in PF_PlayerData.ownedMaterialSets)
        {
            MaterialData.MaterialSets[id].IsOwnedByCurrentPlayer = true;
        }
        foreach (int id in PF_PlayerData.ownedHorns)
        {
            ModelData.Horns.modelPartElements[id].IsOwnedByCurrentPlayer = true;
        }
        foreach (int id in PF_PlayerData.ownedFaces)
        {
            // Owning a face id marks that index in every face part list, because a face is the
            // combination of all those parts.
            foreach (ModelData.ModelPartData item in ModelData.Faces)
            {
                item.modelPartElements[id].IsOwnedByCurrentPlayer = true;
            }
        }
    }

    private void Update()
    {
    }

    List<Object> GetDataObjects(string Path)
    {
        return Resources.LoadAll(Path, typeof(GameObject)).ToList();
    }

    void SwitchModel(SkinnedMeshRenderer current, SkinnedMeshRenderer next)
    {
        // Only the mesh asset is shared. The template's materials go on as instance materials and
        // are then replaced by the current set.
        current.sharedMesh = next.sharedMesh;
        Material[] m = next.sharedMaterials;
        current.materials = m;
        // Reapplying the set keeps the chosen colours after a swap. Otherwise the template's own
        // materials would stay.
        SwitchMaterialSet(currentMaterialSetId.Value);
    }

    Mesh GetScaledMesh(Mesh mesh, float scale)
    {
        // Mesh is a reference type, so the given mesh is scaled in place and the same instance is
        // returned.
        Mesh scaledMesh = mesh;
        
        Vector3[] OriginalVertexVectors = mesh.vertices;
        int NumVertexVectors = OriginalVertexVectors.Length;
        Vector3[] ScaledVectors = new Vector3[NumVertexVectors];

        for (int i = 0; i < NumVertexVectors; ++i)
        {
            Vector3 v = OriginalVertexVectors[i];
            // With scale 2, vertex (1, 0, -0.5) becomes (2, 0, -1). Normals and bounds are then
            // recalculated to fit the new positions.
            v.x *= scale; v.y *= scale; v.z *= scale;
            ScaledVectors[i] = v;
        }

        scaledMesh.vertices = ScaledVectors;
        scaledMesh.RecalculateNormals();
        scaledMesh.RecalculateBounds();
        return scaledMesh;


    }

    void SwitchFace(int id)
    {
        // The same id indexes each of the six face part lists, so those lists must line up one to
        // one.
        SwitchModel(BrewPlaceholder, ModelData.Faces.Eyebrows.GetModelWithId(id));
        SwitchModel(FacePlaceholder, ModelData.Faces.Face.GetModelWithId(id));
        SwitchModel(TeethPlaceholder, ModelData.Faces.Teeth.GetModelWithId(id));
        SwitchModel(RightEyePlaceholder, ModelData.Faces.RightEye.GetModelWithId(id));
        SwitchModel(LeftEyePlaceholder, ModelData.Faces.LeftEye.GetModelWithId(id));
        SwitchModel(NosePlaceholder, ModelData.Faces.Nose.GetModelWithId(id));
    }

    void SwitchMaterialSet(int id)
    {
        MaterialData.MaterialSet materialSet = RamMaterialData.GetMaterialSetWithId(id);

        // Wool has to be set before Face, because the Face branch copies WoolPlaceholder's current
        // shared material into its second slot.
        SwitchMaterial(WoolPlaceholder, materialSet.Wool);
        SwitchMaterial(LegsPlaceholder, materialSet.Legs);
        SwitchMaterial(HornPlaceholder, materialSet.Horns);
        SwitchMaterial(BodyPlaceholder, materialSet.Body);
        SwitchMaterial(BrewPlaceholder, materialSet.Eyebrows);
        SwitchMaterial(FacePlaceholder, materialSet.Face);
        // The nose uses the face material but goes through the single-slot branch.
        SwitchMaterial(NosePlaceholder, materialSet.Face);
    }
    void SwitchMaterial(SkinnedMeshRenderer renderer, Material material)
    {
        if (renderer == LegsPlaceholder)
        {
            // A new black material using the legs shader fills the second slot on every call.
            Material blackMat = new Material(material.shader);
            blackMat.color = Color.black;
            renderer.sharedMaterials = new Material[] { material, blackMat };
        }
        else if(renderer == FacePlaceholder)
        {
            Material m = WoolPlaceholder.sharedMaterial;
            renderer.sharedMaterials = new Material[] { material, m };
        }
        else
        {
            
            renderer.sharedMaterials = new Material[] { material };
        }
    }


    void Initialize()
    {
        // Fresh containers are created on every Awake, even when the static part data is already
        // loaded.
        RamData = new ModelData();
        RamMaterialData = new MaterialData();

        // Models and materials have to load before the managers, whose constructors receive the
        // loaded element lists.
        GetModelData();
        GetMaterialData();
        InitializeDataManagers();
    }

    private void GetModelData()
    {
        if (ModelData.IsInitialized)
            return;
        
        var assets = GetDataObjects(PathToModels);

        ModelData.Horns.SetData(assets);

        ModelData.Faces.SetData(assets);

        ModelData.IsInitialized = true;

    }

    public void InitializeDataManagers()
    {
        // The material manager comes first, because the horn and face callbacks go through
        // SwitchModel, which reads currentMaterialSetId.
        InitializeMaterialManager();
        InitializeHornManager();
        InitializeFaceManager();
    }

    private void InitializeMaterialManager()
    {
        // The callback reads the manager's Value when it runs, not when it is created.
        UnityEngine.Events.UnityAction action = () =>
        {
            SwitchMaterialSet(currentMaterialSetId.Value);
        };

        currentMaterialSetId = new DataManager<MaterialData.MaterialSet>(
            MaterialData.MaterialSets,
            action, "ownedMaterialSets", "materials");
    }

    private void InitializeHornManager()
    {
        UnityEngine.Events.UnityAction action = () =>
        {
            SwitchModel(HornPlaceholder, ModelData.Horns.GetModelWithId(currentHornsId.Value));
        };

        currentHornsId = new DataManager<ModelData.ModelElement>(
            ModelData.Horns.modelPartElements,
            action, "ownedHorns", "horns");
    }
    private void InitializeFaceManager()
    {
        UnityEngine.Events.UnityAction action = () =>
        {
            SwitchFace(currentFaceId.Value);
        };

        // The face manager's range comes from the Face part list, the same list SetModel checks
        // against.
        currentFaceId = new DataManager<ModelData.ModelElement>(
            ModelData.Faces.Face.modelPartElements,
            action, "ownedFaces", "faces");
    }

    /// <summary>
    /// Linear search that returns true on the first match. An empty list gives false.
    /// </summary>
    bool ObjectOwnedByPlayer(List<int> ownedObjectsIds, int currentId)
    {
        foreach (int id in ownedObjectsIds)
        {
            if (id == currentId)
                return true;
        }
        return false;
    }

    void WrapIterator(ref int iterator, int containerCapacity)
    {
        // With capacity 5, an iterator of 5 wraps to 0 and -1 wraps to 4. Values inside the range
        // are left as they are.
        if (iterator >= containerCapacity)
        {
            iterator = 0;
        }
        else if (iterator < 0)
        {
            iterator = containerCapacity - 1;
        }
    }

    public void SaveCurrentModelConfiguration()
    {
        // Ids are stored as strings under fixed keys. The material set goes under
        // currentMaterialSetId here, but into currentPaletteID below.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            {"currentMaterialSetId", currentMaterialSetId.Value.ToString()},
            {"currentHornsId", currentHornsId.Value.ToString() },
            { "currentFaceId", currentFaceId.Value.ToString() }
        };
        PF_PlayerData.SetUserData(data);

        PF_PlayerData.currentHornsID = currentHornsId.Value;
        PF_PlayerData.currentPaletteID = currentMaterialSetId.Value;
        PF_PlayerData.currentFaceID = currentFaceId.Value;
        // Calling SetModel with the current values also records them as LastAvailableID, the
        // target of ApplyLastAvailableModelConfiguration.
        SetModel(currentHornsId.Value, currentFaceId.Value, currentMaterialSetId.Value);
    }
    void HandleInput()
    {
        // T/R step the horns, G/F the face and P/O the material set, one up or one down per key
        // press.
        if (Input.GetKeyDown(KeyCode.T))
            currentHornsId.Value++;
        if (Input.GetKeyDown(KeyCode.R))
            currentHornsId.Value--;

        if (Input.GetKeyDown(KeyCode.G))
            currentFaceId.Value++;
        if (Input.GetKeyDown(KeyCode.F))
            currentFaceId.Value--;

        if (Input.GetKeyDown(KeyCode.P))
            currentMaterialSetId.Value++;
        if (Input.GetKeyDown(KeyCode.O))
            currentMaterialSetId.Value--;

    }

    public void ApplyModelConfiguration(int hornsID, int faceID, int materialSetID)
    {
        // PhotonTargets.All includes the sender, so the local model is also changed through the
        // RPC path.
        GetComponent<PhotonView>().RPC("SetModel", PhotonTargets.All, hornsID, faceID, materialSetID);
    }

    public void ApplyLastAvailableModelConfiguration()
    {
        // Restores the ids from the last successful SetModel.
        SetModel(currentHornsId.LastAvailableID, currentFaceId.LastAvailableID, currentMaterialSetId.LastAvailableID);
    }

    public void SetModelFromPlayerData()
    {
        SetModel(PF_PlayerData.currentHornsID, PF_PlayerData.currentFaceID, PF_PlayerData.currentPaletteID);
    }
    public void SetRandomModel()
    {
        // The integer Random.Range excludes the upper bound, so each id falls in 0 to Count minus
        // 1.
        int horns = UnityEngine.Random.Range(0, ModelData.Horns.modelPartElements.Count);
        int face = UnityEngine.Random.Range(0, ModelData.Faces.Eyebrows.modelPartElements.Count);
        int materials = UnityEngine.Random.Range(0, MaterialData.MaterialSets.Count);
        SetModel(horns, face, materials);
    }

    [PunRPC]
    public void SetModel(int hornsID, int faceID, int materialSetID)
    {
        // If any id is out of range, the whole call does nothing and no part changes.
        if (hornsID < 0 || hornsID >= ModelData.Horns.modelPartElements.Count ||
            faceID < 0 || faceID >= ModelData.Faces.Face.modelPartElements.Count ||
            materialSetID < 0 || materialSetID >= MaterialData.MaterialSets.Count)
            return;

        // LastAvailableID is only written here, after validation, so it always holds an id that
        // passed these checks.
        currentHornsId.Value = hornsID;
        currentHornsId.LastAvailableID = hornsID;

        currentFaceId.Value = faceID;
        currentFaceId.LastAvailableID = faceID;

        currentMaterialSetId.Value = materialSetID;
        currentMaterialSetId.LastAvailableID = materialSetID;
    }
}
