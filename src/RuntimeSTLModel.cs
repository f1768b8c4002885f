using UnityEngine;

/// <summary>
/// Holds one imported mesh at a time. Each import destroys the previous helmet GameObject and
/// creates a new one.
/// </summary>
public class RuntimeSTLModel : MonoBehaviour
{
    [Header("Assign in Inspector")]
    public Material helmetMaterial;

    [Header("Runtime")]
    public GameObject helmetObject;
    public Mesh originalMesh;

    /// <summary>
    /// Import STL, create helmet GameObject, assign material
    /// </summary>
    public void ImportSTL(string filePath)
    {
        // Destroy old helmet if exists, with its mesh and its own material, which outlive it
        if (helmetObject != null)
        {
            Destroy(originalMesh);
            Material old = helmetObject.GetComponent<MeshRenderer>().sharedMaterial;
            if (old != helmetMaterial) Destroy(old);
            Destroy(helmetObject);
        }

        // Load STL mesh
        Mesh mesh = STLImporter.Load(filePath);
        originalMesh = mesh;

        // Create GameObject
        helmetObject = new GameObject("ImportedHelmet");
        MeshFilter mf = helmetObject.AddComponent<MeshFilter>();
        mf.mesh = mesh;

        // Add Renderer and assign material
        MeshRenderer mr = helmetObject.AddComponent<MeshRenderer>();
        mr.material = helmetMaterial;

        // Reset transform
        helmetObject.transform.position = Vector3.zero;
        // The helmet sits at the world origin with no rotation and unit scale, so its mesh
        // coordinates are world coordinates.
        helmetObject.transform.rotation = Quaternion.identity;
        helmetObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Return runtime material
    /// </summary>
    public Material GetRuntimeMaterial()
    {
        if (helmetObject == null) return null;
        // Reading .material gives this renderer its own material instance, so changes to it do not
        // reach helmetMaterial.
        return helmetObject.GetComponent<MeshRenderer>().material;
    }

    /// <summary>
    /// Return the current mesh
    /// </summary>
    public Mesh GetCurrentMesh()
    {
        if (helmetObject == null) return null;
        return helmetObject.GetComponent<MeshFilter>().mesh;
    }
}
