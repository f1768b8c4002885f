/*
 * Scripts the Main scene through Session and checks the printed state of an uploaded helmet: how
 * it is centred and replaced, how its move, turn and scale controls behave, the exported STL with
 * those changes baked in, and the box cutter's preview, strip export and cancel flow. Each test
 * builds its input meshes with Stl, feeds a list of command lines to Session.Play, and then reads
 * `show` blocks back with Session.Shown or loads written files with STLImporter. Shown's index
 * counts the `show` commands for one name in the order they appear in the script.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class HelmetTests
{
    /// <summary>
    /// Two vectors count as equal when they differ by less than 0.01 in length, which absorbs float
    /// rounding in STL coordinates that are written and then read back.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

    [Fact]
    public void UploadedHelmetIsCentredUnderItsHolderAndReplacedByTheNext()
    {
        var session = new Session();
        // The box is centred at (10, 0, 5), so the first `show HelmetMesh` expects the mesh offset
        // by the negated centre, (-10, 0, -5), under its holder.
        string first = Stl.Binary(session.File("a.stl"), Stl.Box(new Vector3(10, 0, 5), new Vector3(200, 100, 60)));
        string second = Stl.Binary(session.File("b.stl"), Stl.Box(new Vector3(0, 30, 0), new Vector3(50, 50, 50)));
        // The third upload is answered with an empty line. After it, MoveX still reads 0.0, ScaleX
        // still reads 1.000 and the offset is still the second helmet's, even though the first
        // helmet had been slid to 10 and 2.
        session.Play("Main", "click UploadHelmet", first, "show HelmetMesh", "show BoxCutter", "slide MoveX 10", "slide ScaleX 2",
            "click UploadHelmet", second, "click UploadHelmet", "", "show HelmetMesh", "show InputMoveX", "show InputScaleX", "list");
        Assert.Contains("local (-10, 0, -5)", session.Shown("HelmetMesh", 0));
        // Before any cut slider moves, the mesh's own material instance carries _CutX 200 and
        // _CutY and _CutZ at -200.
        Assert.Matches("own instance [^;]*_CutX 200, _CutY -200, _CutZ -200", session.Shown("HelmetMesh", 0));
        Assert.Contains("sourceMeshFilter HelmetMesh", session.Shown("BoxCutter"));
        Assert.Contains("local (0, -30, 0)", session.Shown("HelmetMesh"));
        Assert.Contains("\"0.0\"", session.Shown("InputMoveX"));
        Assert.Contains("\"1.000\"", session.Shown("InputScaleX"));
        // The listing must hold a single HelmetMesh under Helmet, so the replaced helmet's objects
        // are gone rather than stacked.
        Assert.Contains("\n  HelmetHolder\n    Helmet\n      HelmetMesh\n  Sizer\n", session.Output);
    }

    [Fact]
    public void SlidersInputsAndNudgesMoveTurnAndScaleTheHelmet()
    {
        var session = new Session();
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(Vector3.zero, new Vector3(100, 100, 100)));
        session.Play("Main", "click UploadHelmet", helmet, "slide MoveX 10", "show InputMoveX", "show Helmet",
            "type InputRotY 30", "show RotY", "show Helmet", "click MoveX+", "show MoveX", "click MoveX-", "show MoveX",
            "click RotZ-", "show RotZ", "click ScaleX+", "click UniformScale-", "show InputUniformScale", "slide UniformScale 0.5", "show Helmet",
            "type InputScaleX 0", "show InputScaleX", "type InputMoveY abc", "show MoveY");
        // Worked through: MoveX 10 gives local x -10 and a typed RotY of 30 gives rotation 330, so
        // both act with the sign flipped. Each MoveX nudge steps by 1, and RotZ- goes from 0 to
        // -1.
        Assert.Contains("\"10.0\"", session.Shown("InputMoveX"));
        Assert.Contains("local (-10, 0, 0)", session.Shown("Helmet", 0));
        Assert.Contains("value 30 ", session.Shown("RotY"));
        Assert.Contains("rotation (0, 330, 0)", session.Shown("Helmet", 1));
        Assert.Contains("value 11 ", session.Shown("MoveX", 0));
        Assert.Contains("value 10 ", session.Shown("MoveX", 1));
        Assert.Contains("value -1 ", session.Shown("RotZ"));
        // Scale nudges step by 0.01, so UniformScale- gives 0.990. ScaleX+ had already made X
        // 1.01, so after UniformScale 0.5 the helmet's scale is 1.01 × 0.5 = 0.505 on X and 0.5 on
        // the other axes.
        Assert.Contains("\"0.990\"", session.Shown("InputUniformScale"));
        Assert.Contains("scale (0.505, 0.5, 0.5)", session.Shown("Helmet"));
        // A typed scale of 0 is raised to the lower bound 0.01, and text that is not a number,
        // such as abc, leaves MoveY at 0.
        Assert.Contains("\"0.010\"", session.Shown("InputScaleX"));
        Assert.Contains("value 0 ", session.Shown("MoveY"));
    }

    [Fact]
    public void ExportedHelmetHasItsMoveTurnAndScaleBakedIn()
    {
        var session = new Session();
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(new Vector3(10, 0, 5), new Vector3(200, 100, 60)));
        string export = session.File("out.stl");
        session.Play("Main", "click UploadHelmet", helmet, "slide MoveX 10", "slide MoveY 20", "type InputRotY 90", "slide ScaleX 1.5",
            "click ExportHelmet", export);
        // The twelve triangles of a box give 84 + 50 × 12 = 684 bytes, so the export is binary.
        Assert.Equal(84 + 50 * 12, new FileInfo(export).Length);
        Bounds b = STLImporter.Load(export).bounds;
        // Traced: the 200 × 100 × 60 mesh is centred and scaled 1.5 on X to 300 × 100 × 60, then
        // turned 90° about Y, which swaps X and Z to give 60 × 100 × 300. The move of (10, 20)
        // puts the centre at (-10, 20, 0), with X flipped as in the slider test. Scaling after the
        // turn would instead give 90 × 100 × 200.
        Near(new Vector3(-10, 20, 0), b.center);
        Near(new Vector3(60, 100, 300), b.size);
    }

    [Fact]
    public void ExportWithoutHelmetOrPathWritesNothing()
    {
        var session = new Session();
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(Vector3.zero, Vector3.one * 10));
        session.Play("Main", "click ExportHelmet", "click UploadHelmet", helmet, "click ExportHelmet", "");
        // The first export runs before any upload and must warn; the second has a helmet but an
        // empty path. Neither may print the success line.
        Assert.Contains("Warning: No helmet loaded.", session.Output);
        Assert.DoesNotContain("STL exported", session.Output);
    }

    [Fact]
    public void BoxCutterPreviewsExportsAndCancelsAStrip()
    {
        var session = new Session();
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(Vector3.zero, new Vector3(200, 200, 200)));
        string strip = session.File("strip.stl");
        // The first Preview, ExportStrip, CancelCut and XOs commands come before RezacX and must
        // be refused, which the loop below checks.
        session.Play("Main", "click UploadHelmet", helmet, "click Preview", "click ExportStrip", "click CancelCut", "slide XOs -100",
            "click RezacX", "show Rezac", "slide XOs -100", "slide Rotacija 30", "slide Debljina 8", "show Rezac",
            "click Preview", "show STRIP_PREVIEW", "show HelmetMesh", "click ExportStrip", strip,
            "click CancelCut", "show STRIP_PREVIEW", "show HelmetMesh", "show Rezac",
            "click CancelCut", "show Rezac", "show XOs", "click RezacX", "click RezacX", "show Rezac");
        foreach (string control in new[] { "Preview", "ExportStrip", "CancelCut", "XOs" })
            Assert.Contains(control + " refuses: it is not interactable.", session.Output);
        // The `show Rezac` blocks come in this order: after RezacX, after the XOs, Rotacija and
        // Debljina sliders, after the first CancelCut, after the second CancelCut, and after
        // RezacX pressed twice. Rotacija 30 takes the Z turn from 270 to 300, and Debljina 8
        // becomes the collider's Y size.
        Assert.Contains("local (-155, -187, -378), rotation (0, 0, 270)", session.Shown("Rezac", 0));
        Assert.Contains("local (-210, -187, -378), rotation (0, 0, 300)", session.Shown("Rezac", 1));
        Assert.Contains("BoxCollider: size (1, 8, 1)", session.Shown("Rezac", 1));
        Assert.Contains("MeshFilter", session.Shown("STRIP_PREVIEW"));
        // Previewing hides the helmet mesh. The first CancelCut removes STRIP_PREVIEW and shows
        // the helmet again but keeps Rezac active; only the second CancelCut hides Rezac and locks
        // XOs.
        Assert.Contains("active False", session.Shown("HelmetMesh", 0));

        string text = File.ReadAllText(strip);
        // The strip is written as ASCII, with each coordinate in scientific notation with six
        // decimals and a three-digit exponent.
        Assert.StartsWith("solid StripExport", text);
        Assert.Matches(@"vertex -?\d\.\d{6}E[+-]\d{3} ", text);
        Mesh read = STLImporter.Load(strip);
        Assert.NotEmpty(read.triangles);
        // Each vertex is taken into the cut box's frame: the offset (-62, 0, 0) is removed, a Z
        // turn of -60° is undone, and the result is divided by 400, 5 and 400. Every result must
        // lie within ±0.5 of the unit cube, with 0.001 of slack.
        Quaternion undo = Quaternion.Inverse(Quaternion.Euler(0, 0, -60));
        foreach (Vector3 v in read.vertices)
        {
            Vector3 local = Vector3.Scale(undo * (v - new Vector3(-62, 0, 0)), new Vector3(1 / 400f, 1 / 5f, 1 / 400f));
            Assert.True(Mathf.Abs(local.x) <= 0.501f && Mathf.Abs(local.y) <= 0.501f && Mathf.Abs(local.z) <= 0.501f, v.ToString());
        }

        Assert.Contains("No object named STRIP_PREVIEW.", session.Output);
        Assert.Contains("active True", session.Shown("HelmetMesh"));
        Assert.Contains("active True", session.Shown("Rezac", 2));
        Assert.Contains("active False", session.Shown("Rezac", 3));
        Assert.Contains("interactable False", session.Shown("XOs"));
        Assert.Contains("active False", session.Shown("Rezac"));
    }

    // A helmet longer than the box: its faces cross the box's planes beyond the box's ends, and
    // no closing triangle may be built from those crossings.
    [Fact]
    public void ExportedStripStaysInsideTheBox()
    {
        var session = new Session();
        // At 600 tall the helmet reaches past the box along Y. The strip's Y size must stay 400,
        // so any triangle closing across crossings beyond the box's ends would widen it.
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(Vector3.zero, new Vector3(100, 600, 4)));
        string strip = session.File("strip.stl");
        session.Play("Main", "click UploadHelmet", helmet, "click RezacX", "click ExportStrip", strip);
        Bounds b = STLImporter.Load(strip).bounds;
        Near(new Vector3(5, 400, 4), b.size);
    }

    [Fact]
    public void CutBoxMissingTheHelmetGivesNoPreview()
    {
        var session = new Session();
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Box(Vector3.zero, new Vector3(100, 100, 100)));
        // XOs -11 shifts the box off this 100-unit cube, so Preview builds nothing and the helmet
        // stays visible.
        session.Play("Main", "click UploadHelmet", helmet, "click RezacX", "slide XOs -11", "click Preview", "show HelmetMesh", "list");
        Assert.DoesNotContain("STRIP_PREVIEW", session.Output);
        Assert.Contains("active True", session.Shown("HelmetMesh"));
    }

    // Cut points on one face of the box nearer than the export threshold (5) are bridged by new
    // triangles; the preview (threshold 0) bridges none, and points farther apart stay unbridged.
    [Theory]
    [InlineData(128, true)]
    [InlineData(8, false)]
    public void ExportThresholdBridgesCutPointsNearerThanIt(int segments, bool bridged)
    {
        var session = new Session();
        // On a radius-80 rim, neighbouring points lie 2 × 80 × sin(π / segments) apart. That is
        // about 3.9 with 128 segments, below the threshold of 5, and about 61.2 with 8 segments,
        // above it.
        string helmet = Stl.Binary(session.File("h.stl"), Stl.Cylinder(80, 100, segments));
        string strip = session.File("strip.stl");
        session.Play("Main", "click UploadHelmet", helmet, "click RezacY", "click Preview", "show STRIP_PREVIEW", "click ExportStrip", strip);
        // The preview's triangle count comes from its `show` block, and the export's from counting
        // ASCII facets.
        int previewed = int.Parse(Regex.Match(session.Shown("STRIP_PREVIEW"), @"(\d+) triangles").Groups[1].Value);
        int exported = Regex.Matches(File.ReadAllText(strip), "facet normal").Count;
        Assert.Equal(bridged, exported > previewed);
    }

    [Fact]
    public void PrusaExportWritesBothHeadsToTheDesktopInThousandths()
    {
        var session = new Session();
        // With nothing uploaded, the desktop file holds only the scene's own heads as 24 ASCII
        // facets, with coordinates such as -80000.000000 expressed in thousandths.
        session.Play("Main", "click ExportPrusa");
        string text = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ModelZaPrusu.stl"));
        Assert.StartsWith("solid UnityExport", text);
        Assert.Equal(24, Regex.Matches(text, "facet normal").Count);
        Assert.Contains("vertex -80000.000000 -120000.000000 -100000.000000", text);
        Assert.Contains("vertex 75000.000000 112500.000000 95000.000000", text);
    }
}
