/*
 * Cuts a source mesh down to the part inside a box, shows the result as a preview object and saves
 * it as an ASCII STL. Preview and Export both call GenerateSlicedMesh, which clips each triangle
 * against the box's six faces. It also records where edges cross each face and can bridge those
 * points into cap triangles. The shared field currentActiveThreshold sets the bridging distance:
 * Preview sets it to previewThreshold and Export to exportThreshold, each before slicing. Preview
 * hides the source object, and Cancel removes the preview and shows the source again.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using System.IO;
using SFB;

public class PerfectBoxCutter : MonoBehaviour
{
    public MeshFilter sourceMeshFilter;
    public BoxCollider cutBox;

    /// <summary>
    /// Holds the single preview instance, which is replaced on every Preview and destroyed by
    /// Cancel.
    /// </summary>
    private GameObject currentPreviewObject;

    [Header("Postavke")]
    [Tooltip("Vrijednost 0 za čisti preview bez spajanja stjenki.")]
    public float previewThreshold = 0f; 
    /// <summary>
    /// Read by BridgePlaneSegments, so it has to be set before GenerateSlicedMesh runs.
    /// </summary>
    private float currentActiveThreshold;

    [Tooltip("Vrijednost 5 (ili više) za zatvaranje rupa prilikom exporta.")]
    public float exportThreshold = 5f;
    
    public void Preview()
    {
        if (sourceMeshFilter == null) 
        {
            // With no source assigned, the mesh comes from a HelmetLoader in the scene if one
            // exists.
            HelmetLoader loader = FindObjectOfType<HelmetLoader>();
            if (loader != null) sourceMeshFilter = loader.GetHelmetMeshFilter();
        }

        if (sourceMeshFilter == null || cutBox == null) return;

        if (currentPreviewObject != null) DestroyImmediate(currentPreviewObject);

        currentActiveThreshold = previewThreshold;

        Mesh mesh = GenerateSlicedMesh();
        if (mesh != null)
        {
            currentPreviewObject = new GameObject("STRIP_PREVIEW");
            // The sliced vertices are already in world space, so the preview object keeps an
            // identity transform to appear in place.
            currentPreviewObject.transform.position = Vector3.zero;
            currentPreviewObject.transform.rotation = Quaternion.identity;
            currentPreviewObject.transform.localScale = Vector3.one;

            // Materijal
            MeshFilter mf = currentPreviewObject.AddComponent<MeshFilter>();
            mf.sharedMesh = mesh;
            MeshRenderer mr = currentPreviewObject.AddComponent<MeshRenderer>();
            mr.sharedMaterial = sourceMeshFilter.GetComponent<MeshRenderer>().sharedMaterial;

           
            
            // The source is hidden only when slicing produced geometry, and Cancel enables it
            // again.
            sourceMeshFilter.gameObject.SetActive(false);
        }
    }
    public void Export()
    {
        // Unlike Preview, this does no HelmetLoader lookup, so the source must already be
        // assigned, for example by an earlier Preview.
        if (sourceMeshFilter == null || cutBox == null) return;

        currentActiveThreshold = exportThreshold;

        Mesh mesh = GenerateSlicedMesh();
        if (mesh == null) return;

        string defName = "Strip_" + System.DateTime.Now.ToString("HHmmss");
        // Opens a native save dialog with a time-stamped default name such as Strip_143005; if the
        // dialog is cancelled the path is empty and nothing is written.
        string path = StandaloneFileBrowser.SaveFilePanel("Save Sliced Strip", "", defName, "stl");

        if (!string.IsNullOrEmpty(path))
        {
            SaveAsSTL(mesh, path);
            Debug.Log("Exportiran zatvoren STL s thresholdom: " + exportThreshold);
        }
        currentActiveThreshold = previewThreshold;
    }
    public void Cancel()
    {
        if (currentPreviewObject != null) DestroyImmediate(currentPreviewObject);
        if (sourceMeshFilter != null) sourceMeshFilter.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the clipped mesh in world coordinates, or null when no part of the source lies
    /// inside the box. The cut volume is the cube from -0.5 to 0.5 on each axis of the cut box's
    /// transform, so only its position, rotation and scale count.
    /// </summary>
    private Mesh GenerateSlicedMesh()
{
    Mesh srcMesh = sourceMeshFilter.sharedMesh;
    Vector3[] srcV = srcMesh.vertices;
    int[] srcT = srcMesh.triangles;

    List<Vector3> v = new List<Vector3>();
    List<int> t = new List<int>();
    // Maps each position to its index in v, so triangles with equal positions share vertices in
    // the result.
    Dictionary<Vector3, int> cache = new Dictionary<Vector3, int>();

    Transform objTrans = sourceMeshFilter.transform;
    Transform boxTrans = cutBox.transform;

    // Definicija ravnina boxa
    Vector3[] normals = {
        Vector3.up, Vector3.down, Vector3.left, 
        Vector3.right, Vector3.forward, Vector3.back
    };
    // Each face keeps dot(p, normal) <= 0.5 in box space; for example, Vector3.left with 0.5 keeps
    // x >= -0.5.
    float[] dists = { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };

    // Liste za skupljanje bridaju
    List<Vector3>[] planeSegments = new List<Vector3>[6];
    // Each face has its own list of the points where triangle edges crossed that face.
    for (int i = 0; i < 6; i++) planeSegments[i] = new List<Vector3>();

    for (int i = 0; i < srcT.Length; i += 3)
    {
        List<Vector3> poly = new List<Vector3>();
        // Vertices go from the source's local space to world space and then into box space, where
        // the planes are axis-aligned.
        poly.Add(boxTrans.InverseTransformPoint(objTrans.TransformPoint(srcV[srcT[i]])));
        poly.Add(boxTrans.InverseTransformPoint(objTrans.TransformPoint(srcV[srcT[i+1]])));
        poly.Add(boxTrans.InverseTransformPoint(objTrans.TransformPoint(srcV[srcT[i+2]])));

        for (int p = 0; p < 6; p++)
        {
            // Predajemo razumdiju za razrez - ovdje se sakupljaju rubovi!
            poly = ClipPolygonAgainstPlane(poly, normals[p], dists[p], planeSegments[p]);
        }

        // Fewer than three points remain when the triangle lies fully outside the box.
        if (poly.Count >= 3)
        {
            // The clipped polygon is convex, so a fan from poly[0] triangulates it; a pentagon
            // gives three triangles.
            for (int p = 1; p < poly.Count - 1; p++)
            {
                AddTriangle(boxTrans.TransformPoint(poly[0]), boxTrans.TransformPoint(poly[p]), boxTrans.TransformPoint(poly[p+1]), v, t, cache);
            }
        }
    }

    // Logika zatvaranja rupa
    for (int p = 0; p < 6; p++)
    {
        if (planeSegments[p].Count >= 3)
        {
            List<Vector3> worldPoints = new List<Vector3>();
            foreach(var pt in planeSegments[p]) worldPoints.Add(boxTrans.TransformPoint(pt));
            
            // The face normal is carried into world space so the bridging basis matches the
            // world-space points.
            Vector3 worldNormal = boxTrans.TransformDirection(normals[p]);
            BridgePlaneSegments(worldPoints, worldNormal, v, t, cache); 
        }
    }

    if (v.Count == 0) return null;
    // 32-bit indices allow the result to exceed 65535 vertices.
    Mesh resMesh = new Mesh { 
        indexFormat = UnityEngine.Rendering.IndexFormat.UInt32, 
        vertices = v.ToArray(), 
        triangles = t.ToArray() 
    };
    resMesh.RecalculateNormals();
    return resMesh;
}

    /// <summary>
    /// Sutherland–Hodgman step: keeps the part with dot(p, normal) &lt;= dist and appends every
    /// edge crossing within the unit box to segments.
    /// </summary>
    private List<Vector3> ClipPolygonAgainstPlane(List<Vector3> polygon, Vector3 normal, float dist, List<Vector3> segments)
    {
        List<Vector3> res = new List<Vector3>();
        
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector3 curr = polygon[i];
            Vector3 next = polygon[(i + 1) % polygon.Count];

            // A signed distance of zero or less means the point is inside the kept half-space.
            float distCurr = Vector3.Dot(curr, normal) - dist;
            float distNext = Vector3.Dot(next, normal) - dist;

            bool currInside = distCurr <= 0;

            if (currInside)
            {
                res.Add(curr);
            }

            // An edge whose endpoints lie on opposite sides gets a new vertex at the crossing; an
            // edge that is wholly inside or wholly outside adds none here.
            if ((distCurr > 0 && distNext <= 0) || (distCurr <= 0 && distNext > 0))
            {
                // Gives the fraction along the edge where the distance reaches zero; with distCurr
                // -0.2 and distNext 0.3, t = 0.2 / 0.5 = 0.4.
                float t = distCurr / (distCurr - distNext);
                Vector3 intersection = Vector3.Lerp(curr, next, t);
                
                res.Add(intersection);

                // Bilježi bridaj koji se presjeca ravnine za kasnije zatvaranje; a crossing beyond the
                // box's other faces is clipped away by their planes, so it closes no gap.
                if (Mathf.Abs(intersection.x) <= 0.50001f && Mathf.Abs(intersection.y) <= 0.50001f && Mathf.Abs(intersection.z) <= 0.50001f)
                    segments.Add(intersection);
            }
        }

        return res;
    }

    /// <summary>
    /// Adds triangles that join crossing points on one box face, using currentActiveThreshold as
    /// the largest world-space gap allowed. Points are sorted by angle around their centroid in the
    /// face plane. Each point is then joined with its successor and with its nearest non-adjacent
    /// point.
    /// </summary>
    private void BridgePlaneSegments(List<Vector3> pts, Vector3 n, List<Vector3> v, List<int> t, Dictionary<Vector3, int> c)
    {
        // Ako je threshold 0, preskoci (nema zatvaranja)
        if (currentActiveThreshold <= 0.001f) return;
        if (pts.Count < 3) return;

        // Centar grupe bridaju
        Vector3 center = Vector3.zero;
        foreach (var p in pts) center += p;
        center /= pts.Count;

        // Razumijevanje ravnina
        Vector3 basis1 = Vector3.Cross(n, Vector3.up).magnitude < 0.001f ? Vector3.Cross(n, Vector3.forward) : Vector3.Cross(n, Vector3.up);
        // When n is parallel to up, basis1 falls back to a cross with forward, so both in-plane
        // axes stay non-zero.
        Vector3 basis2 = Vector3.Cross(n, basis1);

        // Redoslijed bridaju temleji na kruznoj putanji
        pts.Sort((a, b) => {
            // Atan2 returns each point's angle around the centroid from -pi to pi, so the sort
            // walks once around the face.
            float angleA = Mathf.Atan2(Vector3.Dot(a - center, basis1), Vector3.Dot(a - center, basis2));
            float angleB = Mathf.Atan2(Vector3.Dot(b - center, basis1), Vector3.Dot(b - center, basis2));
            return angleA.CompareTo(angleB);
        });

        for (int i = 0; i < pts.Count; i++)
        {
            Vector3 p1 = pts[i];
            Vector3 p2 = pts[(i + 1) % pts.Count];

            // Traži se najbliza putanja
            int bestJ = -1;
            float bestDist = float.MaxValue;

            for (int j = 0; j < pts.Count; j++)
            {
                // Ne povezuj tocke koje su susjedne
                if (i == j || (i + 1) % pts.Count == j) continue;

                float d = Vector3.Distance(p1, pts[j]);
                // The lower bound skips points at the same spot as p1, such as crossings shared by
                // neighbouring triangles.
                if (d < bestDist && d > 0.001f)
                {
                    bestDist = d;
                    bestJ = j;
                }
            }
            // Prema currentActiveThreshold odredivanje povezivanja - strogo manji
            if (bestJ != -1 && bestDist < currentActiveThreshold)
            {
                Vector3 p3 = pts[bestJ];
                
                // Binding bothways - prema p1, p2, p3, a also p3, p2, p1 - mirror image
                AddTriangle(p1, p2, p3, v, t, c);
                // The reversed copy gives each cap triangle both facings, so the cap shows no
                // matter which winding the angular order produced.
                AddTriangle(p3, p2, p1, v, t, c);
            }
        }
    }

    private void AddTriangle(Vector3 p1, Vector3 p2, Vector3 p3, List<Vector3> v, List<int> t, Dictionary<Vector3, int> c)
    {
        t.Add(GetVIndex(p1, v, c));
        t.Add(GetVIndex(p2, v, c));
        t.Add(GetVIndex(p3, v, c));
    }

    private int GetVIndex(Vector3 p, List<Vector3> v, Dictionary<Vector3, int> c)
    {
        if (c.TryGetValue(p, out int idx)) return idx;
        idx = v.Count; v.Add(p); c[p] = idx;
        return idx;
    }

    /// <summary>
    /// Writes the mesh as ASCII STL in the mesh's own coordinates with no scaling, one facet per
    /// triangle.
    /// </summary>
    private void SaveAsSTL(Mesh mesh, string path)
    {
        using (var sw = new StreamWriter(path))
        {
            sw.WriteLine("solid StripExport");
            Vector3[] verts = mesh.vertices;
            int[] tris = mesh.triangles;
            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector3 p1 = verts[tris[i]], p2 = verts[tris[i+1]], p3 = verts[tris[i+2]];
                // The normal follows the p1, p2, p3 winding by the right-hand rule; a zero-area
                // triangle gives a zero vector.
                Vector3 normal = Vector3.Cross(p2 - p1, p3 - p1).normalized;
                // Invariant culture keeps a decimal point whatever the system locale is; E6 writes
                // 12.5 as 1.250000E+001.
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "  facet normal {0:E6} {1:E6} {2:E6}", normal.x, normal.y, normal.z));
                sw.WriteLine("    outer loop");
                // Format with E6 scientific notation
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "      vertex {0:E6} {1:E6} {2:E6}", p1.x, p1.y, p1.z));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "      vertex {0:E6} {1:E6} {2:E6}", p2.x, p2.y, p2.z));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "      vertex {0:E6} {1:E6} {2:E6}", p3.x, p3.y, p3.z));
                sw.WriteLine("    endloop");
                sw.WriteLine("  endfacet");
            }
            sw.WriteLine("endsolid StripExport");
        }
    }
}
