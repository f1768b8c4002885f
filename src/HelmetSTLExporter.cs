/*
 * Writes the currently loaded helmet to a binary STL file chosen through a save dialog. Every mesh
 * filter under the helmet is merged into one temporary mesh in world space, so the exported
 * geometry includes the pivot's move, rotation and scale. Each triangle is then written with a
 * face normal computed from its three vertices.
 */
using UnityEngine;
using System.IO;
using SFB;

public class HelmetSTLExporter : MonoBehaviour
{
    public HelmetLoader helmetLoader;

    public void ExportSTL()
    {
        GameObject helmet = helmetLoader.GetCurrentHelmet();
        if (helmet == null)
        {
            Debug.LogWarning("No helmet loaded.");
            return;
        }

        string path = StandaloneFileBrowser.SaveFilePanel(
            "Export Helmet STL",
            "",
            "helmet_export",
            "stl"
        );

        if (string.IsNullOrEmpty(path))
            return;

        Mesh mesh = CombineAllMeshes(helmet);
        if (mesh == null)
        {
            Debug.LogWarning("Failed to combine meshes.");
            return;
        }

        WriteBinarySTL(mesh, path);
        // The combined mesh serves this export alone and is not released with any object.
        Destroy(mesh);
        Debug.Log("STL exported: " + path);
    }

    // --------------------------------------------------
    // COMBINE MESHES (WORLD SPACE)
    // --------------------------------------------------
    Mesh CombineAllMeshes(GameObject root)
    {
        MeshFilter[] filters = root.GetComponentsInChildren<MeshFilter>();
        System.Collections.Generic.List<CombineInstance> combines =
            new System.Collections.Generic.List<CombineInstance>();

        foreach (MeshFilter mf in filters)
        {
            if (mf.sharedMesh == null) continue;

            // One instance per submesh, as an instance takes only the submesh its index names.
            for (int s = 0; s < mf.sharedMesh.subMeshCount; s++)
            {
                CombineInstance ci = new CombineInstance();
                ci.mesh = mf.sharedMesh;
                ci.subMeshIndex = s;
                // Baking localToWorldMatrix means the file holds world-space coordinates rather
                // than the mesh's own local ones.
                ci.transform = mf.transform.localToWorldMatrix;
                combines.Add(ci);
            }
        }

        if (combines.Count == 0)
            return null;

        Mesh combined = new Mesh();
        // 32-bit indices let the merged mesh go beyond 65535 vertices.
        combined.indexFormat =
            UnityEngine.Rendering.IndexFormat.UInt32; // large meshes

        // With mergeSubMeshes set to true the result has a single submesh, so mesh.triangles later
        // lists every face.
        combined.CombineMeshes(combines.ToArray(), true, true);
        combined.RecalculateNormals();
        combined.RecalculateBounds();

        return combined;
    }

    // --------------------------------------------------
    // BINARY STL WRITER
    // --------------------------------------------------
    void WriteBinarySTL(Mesh mesh, string path)
    {
        using (BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.Create)))
        {
            // 80-byte header (must exist)
            byte[] header = new byte[80];
            // The header stays zero-filled and is followed by a little-endian 32-bit triangle
            // count, which is the binary STL layout.
            bw.Write(header);

            // Triangle count
            int triCount = mesh.triangles.Length / 3;
            bw.Write(triCount);

            Vector3[] vertices = mesh.vertices;
            int[] tris = mesh.triangles;

            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector3 v0 = vertices[tris[i + 0]];
                Vector3 v1 = vertices[tris[i + 1]];
                Vector3 v2 = vertices[tris[i + 2]];

                // Face normal
                Vector3 normal = Vector3.Cross(v1 - v0, v2 - v0).normalized;

                WriteVec(bw, normal);
                WriteVec(bw, v0);
                WriteVec(bw, v1);
                WriteVec(bw, v2);

                // This two-byte field closes each 50-byte record: twelve 4-byte floats plus these
                // 2 bytes.
                bw.Write((ushort)0); // attribute byte count
            }
        }
    }

    void WriteVec(BinaryWriter bw, Vector3 v)
    {
        // BinaryWriter writes each float as a 4-byte little-endian single, which matches STL's
        // float fields.
        bw.Write(v.x);
        bw.Write(v.y);
        bw.Write(v.z);
    }
}
