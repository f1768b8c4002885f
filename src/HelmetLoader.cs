/*
 * Lets the user pick an STL file, imports it as a mesh, and places it under a pivot object
 * parented to helmetHolder. The mesh lives in a child object offset by minus its bounds centre, so
 * the pivot that other scripts move, rotate and scale sits at the mesh's centre. After each
 * import, the new renderer is added to the section plane controller's targets and the transform
 * controller is reset. Any PerfectBoxCutter found in the scene is pointed at the new mesh filter.
 */
using UnityEngine;
using SFB;

public class HelmetLoader : MonoBehaviour
{
    public SectionPlaneController sectionPlaneController;
    public Transform helmetHolder;
    public Material helmetMaterial;
    public HelmetTransformController transformController;

    /// <summary>
    /// The pivot receives the user transforms; the mesh object beneath it carries only the centring
    /// offset.
    /// </summary>
    GameObject helmetPivot;
    GameObject helmetMeshObject;

    public void UploadHelmetSTL()
    {
        var extensions = new[] { new ExtensionFilter("STL files", "stl") };
        var paths = StandaloneFileBrowser.OpenFilePanel("Upload Helmet STL", "", extensions, false);

        // An empty result, or an empty first path, ends here without touching the current helmet.
        if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
            return;

        LoadHelmetFromPath(paths[0]);
    }

    void LoadHelmetFromPath(string path)
    {
        // The old helmet is removed before import, so a failed import leaves no helmet shown. Its
        // runtime mesh outlives the objects, so it goes as well.
        if (helmetPivot != null)
        {
            Destroy(GetHelmetMeshFilter().sharedMesh);
            Destroy(helmetPivot);
        }

        Mesh mesh = STLImporter.Load(path);
        if (mesh == null) return;

        helmetPivot = new GameObject("Helmet");
        helmetPivot.transform.SetParent(helmetHolder);
        helmetPivot.transform.localPosition = Vector3.zero;
        helmetPivot.transform.localRotation = Quaternion.identity;
        helmetPivot.transform.localScale = Vector3.one;

        helmetMeshObject = new GameObject("HelmetMesh");
        helmetMeshObject.transform.SetParent(helmetPivot.transform);
        helmetMeshObject.transform.localRotation = Quaternion.identity;
        helmetMeshObject.transform.localScale = Vector3.one;

        var mf = helmetMeshObject.AddComponent<MeshFilter>();
        var mr = helmetMeshObject.AddComponent<MeshRenderer>();

        mf.mesh = mesh;
        // Falls back to a new URP Lit material when none is assigned.
        mr.material = helmetMaterial != null
            ? helmetMaterial
            : new Material(Shader.Find("Universal Render Pipeline/Lit"));

        if (sectionPlaneController != null)
            sectionPlaneController.targets.Add(mr);

        mesh.RecalculateBounds();
        // Example: bounds centred at (10, 0, 5) put the mesh at local (-10, 0, -5), so its centre
        // lands on the pivot.
        helmetMeshObject.transform.localPosition = -mesh.bounds.center;

        if (transformController != null)
            transformController.ResetTransforms();

        PerfectBoxCutter cutter =
            FindObjectOfType<PerfectBoxCutter>();

        if (cutter != null)
            cutter.sourceMeshFilter = mf;
    }

    /// <summary>
    /// Returns the pivot, or null before any successful import.
    /// </summary>
    public GameObject GetCurrentHelmet()
    {
        return helmetPivot;
    }
    public MeshFilter GetHelmetMeshFilter()
    {
        return helmetMeshObject != null
            ? helmetMeshObject.GetComponent<MeshFilter>()
            : null;
    }
}
