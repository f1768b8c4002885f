/*
 * Writes all meshes in objectsToExport into one ASCII STL solid on the desktop, in world space
 * scaled by scaleMultiplier. Objects without a MeshFilter or mesh are skipped, and a missing or
 * empty list writes nothing.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SFB;

public class SlicerExporter : MonoBehaviour
{
    public List<GameObject> objectsToExport;

    /// <summary>
    /// Multiplies world coordinates; with 1000, a point at 0.25 world units is written as 250.
    /// </summary>
    public float scaleMultiplier = 1000.0f; 

    public void ExportToSTLAscii()
    {
        if (objectsToExport == null || objectsToExport.Count == 0) return;

        StringBuilder content = new StringBuilder();
        content.AppendLine("solid UnityExport");

        foreach (GameObject obj in objectsToExport)
        {
            MeshFilter mf = obj.GetComponent<MeshFilter>();
            if (mf == null || mf.sharedMesh == null) continue;

            Mesh mesh = mf.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            Transform trans = obj.transform;

            for (int i = 0; i < triangles.Length; i += 3)
            {
                // TransformPoint applies each object's position, rotation and scale, so the
                // combined file keeps the scene layout.
                Vector3 p1 = trans.TransformPoint(vertices[triangles[i]]) * scaleMultiplier;
                Vector3 p2 = trans.TransformPoint(vertices[triangles[i+1]]) * scaleMultiplier;
                Vector3 p3 = trans.TransformPoint(vertices[triangles[i+2]]) * scaleMultiplier;

                // Uniform scaling leaves the normal's direction unchanged; a zero-area triangle
                // gives a zero normal.
                Vector3 normal = Vector3.Cross(p2 - p1, p3 - p1).normalized;

                // Invariant culture forces a decimal point; F6 writes fixed six-place values such
                // as 250.000000.
                string nStr = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6}", normal.x, normal.y, normal.z);
                string v1Str = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6}", p1.x, p1.y, p1.z);
                string v2Str = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6}", p2.x, p2.y, p2.z);
                string v3Str = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6}", p3.x, p3.y, p3.z);

                content.AppendLine("  facet normal " + nStr);
                content.AppendLine("    outer loop");
                content.AppendLine("      vertex " + v1Str);
                content.AppendLine("      vertex " + v2Str);
                content.AppendLine("      vertex " + v3Str);
                content.AppendLine("    endloop");
                content.AppendLine("  endfacet");
            }
        }

        content.AppendLine("endsolid UnityExport");
        
        // The file name on the desktop is fixed, so each export overwrites the previous file.
        string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ModelZaPrusu.stl");
        File.WriteAllText(filePath, content.ToString());
        Debug.Log("STL Exportan na Desktop: " + filePath);
    }
}
