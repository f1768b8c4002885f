/*
 * Plays the main scene through Session with commands that click buttons, move sliders, type into
 * fields, pick dropdown entries and pass file paths after LoadScan. The printed state is then
 * matched as text: active flags, scales, local positions, bounds, slider values and quoted labels.
 * Scan files are first written with the Stl helper in binary or ASCII form, and the preset tests
 * read and delete JSON files under Application.persistentDataPath.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HeadTests
{
    [Fact]
    public void ModelButtonsLeaveExactlyOneModelShownAndTheSizerFollows()
    {
        var session = new Session();
        session.Play("Main", "click Female", "show MaleHead", "show FemaleHead", "show ScanHolder", "show TextX", "show TextY", "show TextZ",
            "click Scan", "show MaleHead", "show FemaleHead", "show ScanHolder", "click Male", "slide SizeX 20", "click Female", "click Male", "show TextX");
        Assert.Contains("active False", session.Shown("MaleHead", 0));
        Assert.Contains("active True", session.Shown("FemaleHead", 0));
        Assert.Contains("active False", session.Shown("ScanHolder", 0));
        // Female's defaults are 150, 225 and 190 mm, against Male's 160, 240 and 200 mm.
        Assert.Contains("\"150.0 mm\"", session.Shown("TextX", 0));
        Assert.Contains("\"225.0 mm\"", session.Shown("TextY"));
        Assert.Contains("\"190.0 mm\"", session.Shown("TextZ"));
        Assert.Contains("active False", session.Shown("MaleHead"));
        Assert.Contains("active False", session.Shown("FemaleHead"));
        Assert.Contains("active True", session.Shown("ScanHolder"));
        // The 20 added on SizeX under Male does not survive the switch to Female and back, so the
        // width reads 160.0 mm again.
        Assert.Contains("\"160.0 mm\"", session.Shown("TextX"));
    }

    [Fact]
    public void SizeSlidersAndTypedSizesScaleTheHeadUntilReset()
    {
        var session = new Session();
        session.Play("Main", "slide SizeX 20", "show MaleHead", "show TextX", "show InputX",
            "type InputY 250", "show SizeY", "show MaleHead", "type InputZ abc", "show MaleHead",
            "click ResetSize", "show MaleHead", "show TextX", "show TextY", "show TextZ");
        // 180 mm over the 160 mm default is a scale of 1.125 on x.
        Assert.Contains("scale (1.125, 1, 1)", session.Shown("MaleHead", 0));
        Assert.Contains("\"180.0 mm\"", session.Shown("TextX", 0));
        Assert.Contains("\"180.0\"", session.Shown("InputX"));
        // Typing 250 moves SizeY to 10, its offset from the 240 mm default height.
        Assert.Contains("value 10 ", session.Shown("SizeY"));
        // 250 / 240 is about 1.0417, which the 0.### format turns into 1.042 for the expected
        // text.
        Assert.Contains("scale (1.125, " + (250f / 240f).ToString("0.###") + ", 1)", session.Shown("MaleHead", 1));
        // Typing abc into InputZ must leave the head exactly as it was after the InputY change.
        Assert.Equal(session.Shown("MaleHead", 1), session.Shown("MaleHead", 2));
        Assert.Contains("scale (1, 1, 1)", session.Shown("MaleHead"));
        Assert.Contains("\"160.0 mm\"", session.Shown("TextX"));
        Assert.Contains("\"240.0 mm\"", session.Shown("TextY"));
        Assert.Contains("\"200.0 mm\"", session.Shown("TextZ"));
    }

    [Fact]
    public void BinaryScanStandsCentredInItsHolderUntilMaleClearsIt()
    {
        var session = new Session();
        // The returned path is the command right after click LoadScan. The empty command after the
        // second LoadScan must leave UserScan unchanged.
        string scan = Stl.Binary(session.File("scan.stl"), Stl.Box(new Vector3(10, 150, -5), new Vector3(170, 250, 210)));
        session.Play("Main", "click Scan", "click LoadScan", scan, "show UserScan", "show MaleHead", "show FemaleHead", "show TextX",
            "click LoadScan", "", "show UserScan", "click Male", "show UserScan", "show MaleHead");
        // The scan's local position is the box's first vector negated. Its reported size is the
        // second vector, whose x gives TextX its 170.0 mm.
        Assert.Contains("local (-10, -150, 5)", session.Shown("UserScan", 0));
        Assert.Contains("bounds centre (0, 0, 0) size (170, 250, 210)", session.Shown("UserScan", 0));
        Assert.Contains("active False", session.Shown("MaleHead", 0));
        Assert.Contains("active False", session.Shown("FemaleHead"));
        Assert.Contains("\"170.0 mm\"", session.Shown("TextX"));
        Assert.Equal(session.Shown("UserScan", 0), session.Shown("UserScan", 1));
        // Clicking Male removes the scan, so showing it afterwards prints this message.
        Assert.Contains("No object named UserScan.", session.Output);
        Assert.Contains("active True", session.Shown("MaleHead"));
    }

    // Numbers apart by a tab and several spaces, as many exporters write them.
    [Fact]
    public void AsciiScanIsReadAsWell()
    {
        var session = new Session();
        string scan = Stl.Ascii(session.File("scan.stl"), Stl.Box(new Vector3(0, 20, 0), new Vector3(100, 50, 80)), "\t  ");
        session.Play("Main", "click Scan", "click LoadScan", scan, "show UserScan", "show TextY");
        // The first vector is negated again, (0, 20, 0) becoming (0, -20, 0), and TextY takes the
        // box's 50 on y.
        Assert.Contains("local (0, -20, 0)", session.Shown("UserScan"));
        Assert.Contains("\"50.0 mm\"", session.Shown("TextY"));
    }

    [Fact]
    public void PresetIsSavedLoadedAndDeletedBehindItsConfirmPanel()
    {
        var session = new Session();
        // SizeY at 15 gives 255 mm, which the saved JSON must hold while x and z stay at their 160
        // and 200 mm defaults.
        session.Play("Main", "type PresetName Tall", "slide SizeY 15", "click SavePreset", "show PresetDropdown", "show PresetName",
            "click ResetDefaults", "pick PresetDropdown 1", "click LoadPreset", "show SizeY", "show MaleHead", "show TextY",
            "click DeletePreset", "show DeleteConfirm", "click CancelDelete", "show DeleteConfirm");
        string file = Path.Combine(Application.persistentDataPath, "presets", "Tall.json");
        var saved = JsonUtility.FromJson<PresetManager.PresetData>(File.ReadAllText(file));
        Assert.Equal(("Male", 160f, 255f, 200f), (saved.activeModel, saved.x, saved.y, saved.z));
        Assert.Contains("options [Select Preset, Tall]", session.Shown("PresetDropdown"));
        Assert.Contains("text \"\"", session.Shown("PresetName"));
        Assert.Contains("value 15 ", session.Shown("SizeY"));
        Assert.Contains("scale (1, " + (255f / 240f).ToString("0.###") + ", 1)", session.Shown("MaleHead"));
        Assert.Contains("\"255.0 mm\"", session.Shown("TextY"));
        // DeletePreset only opens the confirm panel; CancelDelete closes it and the file stays.
        Assert.Contains("active True", session.Shown("DeleteConfirm", 0));
        Assert.Contains("active False", session.Shown("DeleteConfirm"));
        Assert.True(File.Exists(file));

        // A second run on the same session picks the saved preset again and confirms, which
        // deletes the file and drops its dropdown entry.
        session.Play("Main", "pick PresetDropdown 1", "click DeletePreset", "click ConfirmDelete", "show PresetDropdown");
        Assert.False(File.Exists(file));
        Assert.Contains("options [Select Preset]", session.Shown("PresetDropdown"));
    }

    [Fact]
    public void PresetSavedOnTheFemaleHeadBringsItBack()
    {
        var session = new Session();
        // The saved model name brings Female back after Male was chosen.
        session.Play("Main", "click Female", "type PresetName Her", "click SavePreset", "click Male",
            "pick PresetDropdown 1", "click LoadPreset", "show FemaleHead", "show MaleHead");
        Assert.Contains("active True", session.Shown("FemaleHead"));
        Assert.Contains("active False", session.Shown("MaleHead"));
    }

    [Fact]
    public void EmptyNameSavesNothingAndThePlaceholderLoadsNothing()
    {
        var session = new Session();
        // LoadPreset with the placeholder entry selected must keep SizeX at the 10 just set.
        session.Play("Main", "click SavePreset", "slide SizeX 10", "click LoadPreset", "show SizeX");
        Assert.Contains("Warning: Preset name empty.", session.Output);
        // Directory.GetFiles throws when the folder is missing, so this also expects the presets
        // folder to exist.
        Assert.Empty(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "presets")));
        Assert.Contains("value 10 ", session.Shown("SizeX"));
    }
}
