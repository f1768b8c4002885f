/*
 * Scripts the Main scene's viewing controls and the CanvasSample scene, then checks the printed
 * state. It covers axis buttons that unlock the cut sliders and feed cut positions to each head's
 * material instance, the heads' shared materials, the cut cube, the strip highlight on an imported
 * model, camera orbit and zoom, the help image, and the sample's open and save buttons. Each test
 * plays one command script through Session and reads back `show` blocks or the files written into
 * the session's folder.
 */
using System.IO;
using BigGustave;
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void AxisButtonUnlocksItsCutSliderAndCutsReachEveryHead()
    {
        var session = new Session();
        session.Play("Main", "show CutX", "slide CutX 0.5", "click AxisX", "show CutX", "show CutY", "show AxisX", "show MaleHead", "show FemaleHead",
            "click AxisAll", "slide CutZ 0.75", "show MaleHead");
        // Locked sliders read value 0, refuse input and are dimmed to alpha 0.4. Pressing AxisX
        // unlocks only CutX, shows it at alpha 1 and tints the button (0.6, 0.85, 1).
        Assert.Contains("value 0 (0..1), interactable False", session.Shown("CutX", 0));
        Assert.Contains("CanvasGroup: alpha 0.4", session.Shown("CutX", 0));
        Assert.Contains("CutX refuses: it is not interactable.", session.Output);
        Assert.Contains("value 0.5 (0..1), interactable True", session.Shown("CutX"));
        Assert.Contains("CanvasGroup: alpha 1", session.Shown("CutX"));
        Assert.Contains("interactable False", session.Shown("CutY"));
        Assert.Contains("colour (0.6, 0.85, 1)", session.Shown("AxisX"));
        // X runs from 200 to -200, so 0.5 maps to _CutX 0, while Y and Z, still at their start,
        // give -200. Both heads receive the same values.
        foreach (string head in new[] { session.Shown("MaleHead", 0), session.Shown("FemaleHead") })
            Assert.Matches("own instance [^;]*_CutX 0, _CutY -200, _CutZ -200, _ActiveAxis 0", head);
        // After AxisAll, CutZ at 0.75 maps to -200 + 0.75 × 400 = 100.
        Assert.Matches("own instance [^;]*_CutZ 100", session.Shown("MaleHead"));
    }

    [Fact]
    public void AxisButtonPressedTwiceLocksTheSlidersAgain()
    {
        var session = new Session();
        session.Play("Main", "click AxisAll", "slide CutY 0.3", "click AxisAll", "show CutX", "show CutY", "show AxisAll");
        // A second AxisAll press locks both sliders again, puts them back to 0 and turns the
        // button white, even though CutY had been moved to 0.3.
        Assert.Contains("value 0 (0..1), interactable False", session.Shown("CutX"));
        Assert.Contains("value 0 (0..1), interactable False", session.Shown("CutY"));
        Assert.Contains("CanvasGroup: alpha 0.4", session.Shown("CutY"));
        Assert.Contains("colour (1, 1, 1)", session.Shown("AxisAll"));
    }

    // X runs from 200 at the slider's start to -200 at its end; Y and Z run the other way.
    [Fact]
    public void XCutSliderIsMappedInReverse()
    {
        var session = new Session();
        session.Play("Main", "click AxisY", "show MaleHead", "click AxisAll", "slide CutX 0.25", "show MaleHead");
        Assert.Matches("own instance [^;]*_CutX -200, _CutY 0,", session.Shown("MaleHead", 0));
        // CutX at 0.25 gives 200 - 0.25 × 400 = 100.
        Assert.Matches("own instance [^;]*_CutX 100,", session.Shown("MaleHead"));
    }

    [Fact]
    public void CutHeightReachesTheHeadsSharedMaterials()
    {
        var session = new Session();
        session.Play("Main", "slide CutHeight 50", "show MaleHead", "show FemaleHead");
        // The cut height goes to each head's named shared material rather than to a per-object
        // instance.
        Assert.Contains("material MaleHeadMaterial {_CutOffset 50, _CenterY 0}", session.Shown("MaleHead"));
        Assert.Contains("material FemaleHeadMaterial {_CutOffset 50, _CenterY 0}", session.Shown("FemaleHead"));
    }

    [Fact]
    public void CutCubeFollowsItsSliderAndTheHeadGetsItsPropertyBlock()
    {
        var session = new Session();
        session.Play("Main", "slide CutCubeX 30", "show CutCube", "show MaleHead");
        Assert.Contains("position (30, 0, 0)", session.Shown("CutCube"));
        // The cube takes the slider's value as its X position, and MaleHead shows a property block
        // holding _CutX 0.
        Assert.Contains("property block {_CutX 0}", session.Shown("MaleHead"));
    }

    [Fact]
    public void StripHighlightFollowsItsSliderOnTheImportedModel()
    {
        var session = new Session();
        string first = Stl.Binary(session.File("a.stl"), Stl.Box(new Vector3(10, 0, 5), Vector3.one * 200));
        string second = Stl.Ascii(session.File("b.stl"), Stl.Box(Vector3.zero, Vector3.one * 50));
        session.Play("Main", "slide StripY 50", "type StripModelPath " + first, "show ImportedHelmet", "slide StripY 120", "show ImportedHelmet",
            "click StripOff", "show ImportedHelmet", "type StripModelPath " + second, "list", "show ImportedHelmet");
        // StripY is moved to 50 before any model exists. After loading, the model stays at (0, 0,
        // 0) with the file's own bounds centre, so the import is not recentred, and it has no
        // material instance of its own.
        Assert.Contains("position (0, 0, 0)", session.Shown("ImportedHelmet", 0));
        Assert.Contains("own instance none", session.Shown("ImportedHelmet", 0));
        Assert.Contains("bounds centre (10, 0, 5) size (200, 200, 200)", session.Shown("ImportedHelmet", 0));
        // Strip values arrive as a property block, with the centre 120 taken from the slider and a
        // half-thickness of 5. StripOff only clears _EnableStrip.
        Assert.Contains("{_EnableStrip 1, _StripCenterY 120, _StripHalfThickness 5}", session.Shown("ImportedHelmet", 1));
        Assert.Contains("{_EnableStrip 0, _StripCenterY 120, _StripHalfThickness 5}", session.Shown("ImportedHelmet", 2));
        Assert.Contains("size (50, 50, 50)", session.Shown("ImportedHelmet"));
        // Loading the second file, an ASCII one, replaces the model: the listing holds a single
        // ImportedHelmet with the new 50-unit size.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(session.Output, "\n  ImportedHelmet\n"));
    }

    [Fact]
    public void DragTurnsTheCameraAboutTheCentreAndScrollZoomsSmoothly()
    {
        var session = new Session();
        session.Play("Main", "show Main Camera", "drag 100 0", "show Main Camera", "drag 0 50", "show Main Camera", "scroll 0.1", "wait 2", "show Main Camera");
        Assert.Contains("Camera: depth texture mode Depth", session.Shown("Main Camera", 0));
        // The camera starts 600 from the centre. A drag of 100 across turns it 10° about Y,
        // placing it at (-600 sin 10°, 0, -600 cos 10°) = (-104.189, 0, -590.885). A drag of 50
        // down tilts it 5°, shown as 355, which lowers y to -600 sin 5°.
        Assert.Contains("position (-104.189, 0, -590.885)", session.Shown("Main Camera", 1));
        Assert.Contains("rotation (0, 10, 0)", session.Shown("Main Camera", 1));
        Vector3 tilted = Session.Position(session.Shown("Main Camera", 2));
        Assert.Equal(-600 * System.MathF.Sin(5 * Mathf.Deg2Rad), tilted.y, 1);
        Assert.Contains("rotation (355, 10, ", session.Shown("Main Camera", 2));
        // A scroll of 0.1 eases the distance from 600 to 540 within two seconds.
        Assert.Equal(540, Session.Position(session.Shown("Main Camera")).magnitude, 0);
    }

    [Fact]
    public void ZoomStaysBetweenItsNearestAndFarthestDistance()
    {
        var session = new Session();
        session.Play("Main", "scroll -100", "wait 3", "show Main Camera", "scroll 100", "wait 3", "show Main Camera");
        // Large scrolls either way end near the limits after three seconds: no farther than 2000
        // going out and no nearer than 2 going in.
        Assert.InRange(Session.Position(session.Shown("Main Camera", 0)).magnitude, 1990, 2000);
        Assert.InRange(Session.Position(session.Shown("Main Camera")).magnitude, 2, 2.1f);
    }

    [Fact]
    public void HelpImageHidesAtStartAndFollowsItsButtons()
    {
        var session = new Session();
        session.Play("Main", "show HowToUse", "click Help", "show HowToUse", "click CloseHelp", "show HowToUse");
        // HowToUse starts hidden; Help shows it and CloseHelp hides it again.
        Assert.Contains("active False", session.Shown("HowToUse", 0));
        Assert.Contains("active True", session.Shown("HowToUse", 1));
        Assert.Contains("active False", session.Shown("HowToUse"));
    }

    [Fact]
    public void FileBrowserSampleOpensAndSavesImagesAndTexts()
    {
        var session = new Session();
        string png = session.File("in.png"), a = session.File("a.txt"), b = session.File("b.txt");
        File.WriteAllBytes(png, PngBuilder.Create(8, 4, false).Save());
        File.WriteAllText(a, "hello ");
        File.WriteAllText(b, "world");
        // OpenTexts takes several paths joined by ':' and needs a short wait before the combined
        // text of both files appears. An empty answer to OpenText keeps the previous text.
        session.Play("CanvasSample", "click OpenImage", png, "show Image", "click OpenText", a, "show Output",
            "click OpenTexts", a + ":" + b, "wait 0.1", "show Output", "click OpenText", "", "show Output",
            "click SaveImage", session.File("red.png"), "click SaveText", session.File("out.txt"), "click SaveText", "");
        Assert.Contains("texture 8 x 4", session.Shown("Image"));
        Assert.Contains("\"hello \"", session.Shown("Output", 0));
        Assert.Contains("\"hello world\"", session.Shown("Output", 1));
        Assert.Contains("\"hello world\"", session.Shown("Output"));
        // SaveImage writes a 100 × 100 image. Column i is sampled at row (i × 37) mod 100, and
        // since 37 shares no factor with 100, every row is hit once while checking for pure red.
        Png red = Png.Open(File.ReadAllBytes(session.File("red.png")));
        Assert.Equal((100, 100), (red.Width, red.Height));
        for (int i = 0; i < 100; i++)
            Assert.Equal(new Pixel(255, 0, 0), red.GetPixel(i, (i * 37) % 100));
        Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(session.File("out.txt")));
        // The folder holds only the three inputs plus red.png and out.txt, so the SaveText with an
        // empty path wrote nothing.
        Assert.Equal(5, Directory.GetFiles(session.Home).Length);
    }
}
