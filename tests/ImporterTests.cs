/*
 * Writes one box, centred at (10, 20, -5) and sized 30 × 40 × 50, as both binary and ASCII STL,
 * then checks that STLImporter reads each into the same 12 triangles (36 indices) with the same
 * bounds.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ImporterTests
{
    // A binary STL is exactly 84 + 50 n bytes long; any other length is read as ASCII.
    [Fact]
    public void BinaryAndAsciiFilesReadIntoTheirTrianglesAndBounds()
    {
        var session = new Session();
        var box = Stl.Box(new Vector3(10, 20, -5), new Vector3(30, 40, 50));
        string binary = Stl.Binary(session.File("box.stl"), box);
        string ascii = Stl.Ascii(session.File("box_ascii.stl"), box);
        // 84 + 50 × 12 = 684 bytes, the exact length that marks the file as binary.
        Assert.Equal(84 + 50 * 12, new FileInfo(binary).Length);

        foreach (string path in new[] { binary, ascii })
        {
            Mesh mesh = STLImporter.Load(path);
            Assert.Equal(36, mesh.triangles.Length);
            Assert.Equal(new Vector3(10, 20, -5), mesh.bounds.center);
            Assert.Equal(new Vector3(30, 40, 50), mesh.bounds.size);
        }
    }
}
