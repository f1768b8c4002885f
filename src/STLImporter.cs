/*
 * Reads STL files into Unity meshes. Load reads the triangle count stored after the 80-byte header
 * and uses the binary reader only when the file length matches that count exactly; otherwise it
 * uses the text reader. Both readers give each triangle three vertices of its own with sequential
 * indices. Both use 32-bit indices, so meshes past 65535 vertices fit, and both recompute normals
 * and bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.Rendering;

public static class STLImporter
{
    public static Mesh Load(string path)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            byte[] header = new byte[80];
            stream.Read(header, 0, 80);
            byte[] tri = new byte[4];
            stream.Read(tri, 0, 4);
            uint count = BitConverter.ToUInt32(tri, 0);
            // A binary STL holds 84 bytes of header and count, plus 50 bytes per triangle (twelve
            // floats and a 2-byte attribute). For example, 1000 triangles give 50084 bytes.
            long expected = 84 + count * 50;
            stream.Close();

            return new FileInfo(path).Length == expected ? LoadBinary(path) : LoadASCII(path);
        }
    }

    static Mesh LoadASCII(string path)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> indices = new List<int>();
        var lines = File.ReadAllLines(path);


        int vi = 0;
        foreach (var line in lines)
        {
            if (line.TrimStart().StartsWith("vertex"))
            {
                // Coordinates come from tokens 1 to 3 after "vertex", split at runs of spaces or tabs,
                // and are parsed with the invariant culture, so a dot is the decimal separator.
                var p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                float x = float.Parse(p[1], CultureInfo.InvariantCulture);
                float y = float.Parse(p[2], CultureInfo.InvariantCulture);
                float z = float.Parse(p[3], CultureInfo.InvariantCulture);
                vertices.Add(new Vector3(x, y, z));

                // A triangle's indices are added only when its third vertex arrives. Facet and
                // normal lines are ignored, and leftover vertices that do not make a full triangle
                // stay in the list unused.
                if (vertices.Count % 3 == 0)
                {
                    indices.Add(vi); indices.Add(vi + 1); indices.Add(vi + 2);
                    vi += 3;
                }
            }
        }

        Mesh m = new Mesh
        {
            indexFormat = IndexFormat.UInt32
        };
        m.SetVertices(vertices);
        m.SetTriangles(indices, 0);
        // Passing false keeps the mesh readable, so the normal and bounds recalculations that
        // follow can still run on it.
        m.UploadMeshData(false);
        m.RecalculateNormals();
        m.RecalculateBounds();
        return m;
    }

    static Mesh LoadBinary(string path)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> indices = new List<int>();


        using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
        {
            br.ReadBytes(80); // header
            uint count = br.ReadUInt32();
            for (int i = 0; i < count; i++)
            {
                // The stored normal is discarded, because normals are rebuilt from the triangles
                // after reading.
                br.ReadSingle(); br.ReadSingle(); br.ReadSingle(); // skip normal

                Vector3 v1 = ReadVector(br);
                Vector3 v2 = ReadVector(br);
                Vector3 v3 = ReadVector(br);

                // Vertices are not shared between triangles: triangle i uses vertices 3i to 3i+2.
                // For example, the third triangle (i = 2) uses 6, 7 and 8.
                int vi = vertices.Count;
                vertices.Add(v1); vertices.Add(v2); vertices.Add(v3);
                indices.Add(vi); indices.Add(vi + 1); indices.Add(vi + 2);

                br.ReadUInt16(); // skip attribute
            }
        }

        Mesh m = new Mesh
        {
            indexFormat = IndexFormat.UInt32
        };
        m.SetVertices(vertices);
        m.SetTriangles(indices, 0);
        m.UploadMeshData(false);
        m.RecalculateNormals();
        m.RecalculateBounds();
        return m;
    }

    /// <summary>
    /// Reads three consecutive little-endian floats as x, y and z, which is twelve bytes per
    /// vector.
    /// </summary>
    static Vector3 ReadVector(BinaryReader br)
    {
        return new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
    }
}
