/*
 * Runs the player headless for the tests and builds their STL inputs. Session.Play points HOME at
 * a fresh temporary folder, forces invariant culture, feeds the given lines to Player.Run through
 * Console.In, and keeps whatever the player printed in Output; Shown and Position then pick values
 * out of that text. Because Play swaps the process-wide console streams and environment, the
 * assembly attribute below makes the tests run one at a time. Stl writes boxes and cylinder walls
 * as binary or ASCII files into the session's folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the player as a user would: typed lines in, printed text out, with a home folder of its
/// own for presets and exports.
/// </summary>
sealed class Session
{
    /// <summary>
    /// Each Session gets its own new temporary folder, so files written by one test don't reach
    /// another.
    /// </summary>
    public readonly string Home = Directory.CreateTempSubdirectory("player").FullName;
    public string Output = "";

    public string File(string name) => Path.Combine(Home, name);

    public string Play(string scene, params string[] lines)
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        // Invariant culture makes the player print numbers with a dot, which the tests' expected
        // strings rely on.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        // The lines are joined with newlines, plus a final one, so the last command reads as a
        // whole line. An empty string becomes an empty line, which tests use to answer a path
        // prompt with nothing.
        Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        Console.SetOut(printed);
        try
        {
            Player.Run(new[] { scene });
        }
        finally
        {
            // Restoring the console in finally puts the real streams back even when Player.Run
            // throws.
            Console.SetIn(input);
            Console.SetOut(output);
        }
        return Output = printed.ToString();
    }

    // What the nth `show NAME` printed (counted from 0; from the end when negative).
    public string Shown(string name, int nth = -1)
    {
        // Output is split before each line that starts with "NAME: active". Each block keeps its
        // first line plus the lines after it that are indented by two spaces. With three shows,
        // nth -1 picks index 2 and nth 0 picks the first.
        string[] blocks = Regex.Split(Output, "\n(?=" + Regex.Escape(name) + ": active)").Skip(1)
            .Select(b => string.Join("\n", b.Split('\n').TakeWhile((l, i) => i == 0 || l.StartsWith("  ")))).ToArray();
        return blocks[nth < 0 ? blocks.Length + nth : nth];
    }

    public static Vector3 Position(string shown)
    {
        Match m = Regex.Match(shown, @"position \((\S+), (\S+), (\S+)\)");
        return new Vector3(Number(m.Groups[1].Value), Number(m.Groups[2].Value), Number(m.Groups[3].Value));
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}

/// <summary>STL files made for the tests: boxes and upright cylinders as triangle lists.</summary>
static class Stl
{
    public static List<Vector3[]> Box(Vector3 centre, Vector3 size)
    {
        var c = new Vector3[8];
        for (int i = 0; i < 8; i++)
            c[i] = centre + Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
        // Lists six faces as four corner indices each; each quad is split along its first diagonal
        // into two triangles, twelve in all.
        int[] q = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 4, 6, 2, 1, 3, 7, 5, 0, 1, 5, 4, 2, 6, 7, 3 };
        var tris = new List<Vector3[]>();
        for (int f = 0; f < q.Length; f += 4)
        {
            tris.Add(new[] { c[q[f]], c[q[f + 1]], c[q[f + 2]] });
            tris.Add(new[] { c[q[f]], c[q[f + 2]], c[q[f + 3]] });
        }
        return tris;
    }

    // The side wall of a cylinder about the vertical axis, in the given number of segments.
    public static List<Vector3[]> Cylinder(float radius, float height, int segments)
    {
        var tris = new List<Vector3[]>();
        for (int i = 0; i < segments; i++)
        {
            // Rim points sit at y -50, so the wall spans -50 to height - 50, which is centred on
            // the origin when the height is 100. Each segment adds two triangles.
            Vector3 a = Rim(radius, i, segments), b = Rim(radius, i + 1, segments), up = Vector3.up * height;
            tris.Add(new[] { a, b, b + up });
            tris.Add(new[] { a, b + up, a + up });
        }
        return tris;
    }

    static Vector3 Rim(float r, int i, int n) =>
        new Vector3(r * MathF.Cos(2 * MathF.PI * i / n), -50f, r * MathF.Sin(2 * MathF.PI * i / n));

    public static string Binary(string path, List<Vector3[]> tris)
    {
        using (var w = new BinaryWriter(System.IO.File.Create(path)))
        {
            // Binary layout: an 80-byte zero header and an int32 triangle count, then for each
            // triangle a zero normal, three vertices as little-endian floats and a two-byte
            // attribute, 50 bytes in all.
            w.Write(new byte[80]);
            w.Write(tris.Count);
            foreach (Vector3[] t in tris)
            {
                foreach (Vector3 v in t.Prepend(Vector3.zero)) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
                w.Write((ushort)0);
            }
        }
        return path;
    }

    // gap goes between "vertex" and each number.
    public static string Ascii(string path, List<Vector3[]> tris, string gap = " ")
    {
        var s = new StringBuilder("solid test\n");
        foreach (Vector3[] t in tris)
        {
            s.Append("facet normal 0 0 0\nouter loop\n");
            // Invariant formatting keeps a dot as the decimal separator whatever the current
            // culture.
            foreach (Vector3 v in t) s.Append(FormattableString.Invariant($"vertex{gap}{v.x}{gap}{v.y}{gap}{v.z}\n"));
            s.Append("endloop\nendfacet\n");
        }
        System.IO.File.WriteAllText(path, s.Append("endsolid test\n").ToString());
        return path;
    }
}
