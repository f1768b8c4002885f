/*
 * Lets the user pick an STL file and replaces any previous scan with a new child of the scan
 * holder, built from the imported mesh. The male and female models are hidden. The new scan is
 * centred on the holder and added to the section-plane controller's targets when one is set. Its
 * measured size is shown through Slideri, which is then disabled; ClearScan removes the scan and
 * enables Slideri again.
 */
using UnityEngine;
using UnityEngine.Rendering;
using SFB;

public class ScanLoader : MonoBehaviour
{
    public Transform scanHolder;
    public Slideri slideri;
    public modelswitchers modelSwitcher;
    public Material headMaterial; // Material for the scan

    private GameObject currentScan;
    public SectionPlaneController sectionPlaneController;
    public void LoadSTL()
    {
        var extensions = new[]
        {
            new ExtensionFilter("STL files", "stl")
        };

        string[] paths = SFB.StandaloneFileBrowser.OpenFilePanel(
            "Load 3D Scan",
            "",
            extensions,
            false
        );

        // An empty result or a blank first path leaves the current scan and the models as they
        // are.
        if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
            return;

        LoadSTLFromPath(paths[0]);
    }

    private void LoadSTLFromPath(string path)
    {
        // The previous scan's runtime mesh and its own material outlive the object, so they go
        // with it.
        if (currentScan != null)
        {
            Destroy(currentScan.GetComponent<MeshFilter>().sharedMesh);
            Material old = currentScan.GetComponent<MeshRenderer>().sharedMaterial;
            if (old != headMaterial) Destroy(old);
            Destroy(currentScan);
        }

        // Both preset models are hidden before the import, so a load that fails after this point
        // still leaves them hidden.
        modelSwitcher.maleModel.gameObject.SetActive(false);
        modelSwitcher.femaleModel.gameObject.SetActive(false);

        // Load STL mesh
        Mesh mesh = STLImporter.Load(path);
        if (mesh == null)
        {
            Debug.LogError("Failed to load STL");
            return;
        }

        // Create scan object
        currentScan = new GameObject("UserScan");
        currentScan.transform.SetParent(scanHolder);
        currentScan.transform.localRotation = Quaternion.identity;
        currentScan.transform.localScale = Vector3.one;

        MeshFilter mf = currentScan.AddComponent<MeshFilter>();
        MeshRenderer mr = currentScan.AddComponent<MeshRenderer>();

        mf.mesh = mesh;

        if (headMaterial != null)
        {
            mr.material = headMaterial;
        }
        else
        {
            // Without headMaterial, a new URP Lit material is made for this scan. Because it
            // differs from headMaterial, it is destroyed along with the scan on the next load.
            mr.material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
        }

        if (sectionPlaneController != null)
        {
            sectionPlaneController.targets.Add(mr);
        }

        mesh.RecalculateBounds();

        Vector3 meshCenter = mesh.bounds.center;
        // Offsetting by the negated bounds centre puts the mesh centre on the holder's origin,
        // which works because rotation and scale were reset. For example, bounds centred at (10,
        // 0, -5) give a local position of (-10, 0, 5).
        currentScan.transform.localPosition = -meshCenter;
        // Show full 3D dimensions on sliders (X, Y, Z); sliders not active for 3D model
        slideri.DisplayDimensionsOnly(currentScan.transform);

        // Disabled only after the dimensions have been written; ClearScan enables it again.
        slideri.enabled = false;

        Debug.Log("STL loaded: " + System.IO.Path.GetFileName(path));
    }

    public void ClearScan()
    {
        if (currentScan != null)
            Destroy(currentScan);

        slideri.enabled = true;
    }
}
