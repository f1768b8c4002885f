/*
 * Builds each scene from plain objects: All maps a scene name to a builder, which Player registers
 * with Engine. The builders create GameObjects through Add, hand each script its references
 * directly, and hook UI controls to script methods through the Button, Slider, Field and
 * HelmetAxis helpers, so Player's commands can reach those controls by name. Order inside a
 * builder matters where a script is handed another that must already exist, and where a panel is
 * deactivated only after its buttons are made under it. The head meshes come from Box.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code with the scripts' fields and UI events wired as the inspector would
/// wire them. The two heads are placeholder boxes of head size.
/// </summary>
static class Scenes
{
    /// <summary>
    /// The keys are the scene names accepted as Player's first argument; Intro holds only an
    /// IntroSceneLoader object.
    /// </summary>
    internal static readonly Dictionary<string, Action> All = new Dictionary<string, Action>
    {
        ["Intro"] = () => Add<IntroSceneLoader>("IntroSceneLoader"),
        ["Main"] = MainScene,
        ["CanvasSample"] = CanvasSample,
    };

    static void MainScene()
    {
        // Centar is an empty transform at the origin, handed to the camera's Rotacija and to
        // SectionCutController.
        Transform centar = Add<Transform>("Centar");
        // The camera stands 600 units back along z from the origin, where the heads sit.
        GameObject camera = Add<Camera>("Main Camera", new Vector3(0, 0, -600)).gameObject;
        camera.AddComponent<EnableDepthTexture>();
        camera.AddComponent<Rotacija>().centar = centar;
        Add<EventSystem>("EventSystem");

        // Both heads are boxes centred at the origin, the male 160 by 240 by 200 and the female
        // 150 by 225 by 190, each with its own material.
        Renderer male = Head("MaleHead", new Vector3(160, 240, 200));
        Renderer female = Head("FemaleHead", new Vector3(150, 225, 190));
        // Empty parents at the origin, given to ScanLoader and HelmetLoader.
        Transform scanHolder = Add<Transform>("ScanHolder");
        Transform helmetHolder = Add<Transform>("HelmetHolder");

        // Slideri takes the male head as its model; it is created before ModelSwitcher, ScanLoader
        // and PresetManager, which are each handed it.
        var sizer = Add<Slideri>("Sizer");
        sizer.model = male.transform;
        // Each size slider runs from -100 to 100, starts at 0 and calls UpdateScale on every
        // change; the slider's value is dropped because UpdateScale takes none.
        sizer.sliderX = Slider("SizeX", -100, 100, 0, v => sizer.UpdateScale());
        sizer.sliderY = Slider("SizeY", -100, 100, 0, v => sizer.UpdateScale());
        sizer.sliderZ = Slider("SizeZ", -100, 100, 0, v => sizer.UpdateScale());
        sizer.textX = Add<TMP_Text>("TextX");
        sizer.textY = Add<TMP_Text>("TextY");
        sizer.textZ = Add<TMP_Text>("TextZ");
        // These handlers run on onEndEdit, which the type command raises after setting the text.
        sizer.inputX = Field("InputX", sizer.InputXChanged);
        sizer.inputY = Field("InputY", sizer.InputYChanged);
        sizer.inputZ = Field("InputZ", sizer.InputZChanged);
        Button("ResetSize", sizer.ResetScale);

        var switcher = Add<modelswitchers>("ModelSwitcher");
        switcher.scaler = sizer;
        switcher.maleModel = male.transform;
        switcher.femaleModel = female.transform;
        switcher.scanModel = scanHolder;
        Button("Male", switcher.ShowMale);
        Button("Female", switcher.ShowFemale);
        Button("Scan", switcher.ShowScan);

        var section = Add<SectionPlaneController>("Section");
        section.targets.AddRange(new[] { male, female });

        var scans = Add<ScanLoader>("ScanLoader");
        scans.scanHolder = scanHolder;
        scans.slideri = sizer;
        scans.modelSwitcher = switcher;
        // headMaterial is the same Material object that the male renderer uses and that heads
        // SectionCutController's cutMaterials below, so a change made through one is seen through
        // all of them.
        scans.headMaterial = male.sharedMaterial;
        scans.sectionPlaneController = section;
        Button("LoadScan", scans.LoadSTL);

        var presets = Add<PresetManager>("Presets");
        presets.scaler = sizer;
        presets.modelSwitcher = switcher;
        presets.presetDropdown = Add<TMP_Dropdown>("PresetDropdown");
        // PresetName gets no listener; typed text only stays in the field.
        presets.presetNameInput = Field("PresetName", null);
        // The confirm panel is a bare object with its two buttons as children.
        presets.deleteConfirmPanel = new GameObject("DeleteConfirm");
        Button("ConfirmDelete", presets.ConfirmDelete, presets.deleteConfirmPanel.transform);
        Button("CancelDelete", presets.CancelDelete, presets.deleteConfirmPanel.transform);
        // Deactivated only after its buttons exist, so both are inactive in hierarchy and Player
        // refuses to click them until the panel is shown again.
        presets.deleteConfirmPanel.SetActive(false);
        Button("SavePreset", presets.SavePreset);
        Button("LoadPreset", presets.LoadPreset);
        Button("DeletePreset", presets.OpenDeleteConfirmation);
        Button("ResetDefaults", presets.ResetToDefaultValues);

        var helmets = Add<HelmetLoader>("HelmetLoader");
        var move = Add<HelmetTransformController>("HelmetTransform");
        helmets.sectionPlaneController = section;
        helmets.helmetHolder = helmetHolder;
        // The helmet gets its own material rather than a head's.
        helmets.helmetMaterial = new Material(Shader.Find("Standard")) { name = "HelmetMaterial" };
        helmets.transformController = move;
        Button("UploadHelmet", helmets.UploadHelmetSTL);
        // Loader and transform controller are given each other. Each HelmetAxis call below makes a
        // slider, an input field and +1/-1 nudge buttons for one axis: moves span -200 to 200,
        // rotations -180 to 180, and scales 0.01 to 3.
        move.helmetLoader = helmets;
        (move.sliderX, move.inputX) = HelmetAxis("MoveX", -200, 200, move.OnMoveXSlider, move.OnMoveXInput, move.NudgeMoveX);
        (move.sliderY, move.inputY) = HelmetAxis("MoveY", -200, 200, move.OnMoveYSlider, move.OnMoveYInput, move.NudgeMoveY);
        (move.sliderZ, move.inputZ) = HelmetAxis("MoveZ", -200, 200, move.OnMoveZSlider, move.OnMoveZInput, move.NudgeMoveZ);
        (move.sliderRotX, move.inputRotX) = HelmetAxis("RotX", -180, 180, move.OnRotXSlider, move.OnRotXInput, move.NudgeRotX);
        (move.sliderRotY, move.inputRotY) = HelmetAxis("RotY", -180, 180, move.OnRotYSlider, move.OnRotYInput, move.NudgeRotY);
        (move.sliderRotZ, move.inputRotZ) = HelmetAxis("RotZ", -180, 180, move.OnRotZSlider, move.OnRotZInput, move.NudgeRotZ);
        (move.sliderScaleX, move.inputScaleX) = HelmetAxis("ScaleX", 0.01f, 3, move.OnScaleXSlider, move.OnScaleXInput, move.NudgeScaleX);
        (move.sliderScaleY, move.inputScaleY) = HelmetAxis("ScaleY", 0.01f, 3, move.OnScaleYSlider, move.OnScaleYInput, move.NudgeScaleY);
        (move.sliderScaleZ, move.inputScaleZ) = HelmetAxis("ScaleZ", 0.01f, 3, move.OnScaleZSlider, move.OnScaleZInput, move.NudgeScaleZ);
        (move.sliderUniformScale, move.inputUniformScale) =
            HelmetAxis("UniformScale", 0.01f, 3, move.OnUniformScaleSlider, move.OnUniformScaleInput, move.NudgeUniformScale);
        var helmetExporter = Add<HelmetSTLExporter>("HelmetExporter");
        helmetExporter.helmetLoader = helmets;
        Button("ExportHelmet", helmetExporter.ExportSTL);

        // AxisUIController and SectionSlidersXYZ are added to Section's own object.
        var axes = section.gameObject.AddComponent<AxisUIController>();
        var cuts = section.gameObject.AddComponent<SectionSlidersXYZ>();
        cuts.sectionPlaneController = section;
        // The chained assignment stores one 0 to 1 slider in both scripts, while only
        // SectionSlidersXYZ listens to it.
        axes.sliderX = cuts.sliderX = Slider("CutX", 0, 1, 0, v => cuts.OnSliderX());
        axes.sliderY = cuts.sliderY = Slider("CutY", 0, 1, 0, v => cuts.OnSliderY());
        axes.sliderZ = cuts.sliderZ = Slider("CutZ", 0, 1, 0, v => cuts.OnSliderZ());
        axes.buttonX = Button("AxisX", axes.ButtonX);
        axes.buttonY = Button("AxisY", axes.ButtonY);
        axes.buttonZ = Button("AxisZ", axes.ButtonZ);
        axes.buttonAllAxis = Button("AxisAll", axes.ButtonAllAxis);

        var cut = Add<SectionCutController>("SectionCut");
        // CutHeight runs from -200 to 200 and calls UpdateCut on each change.
        cut.cutYSlider = Slider("CutHeight", -200, 200, 0, v => cut.UpdateCut());
        cut.center = centar;
        // These are the heads' shared materials themselves, not copies.
        cut.cutMaterials = new[] { male.sharedMaterial, female.sharedMaterial };

        var cube = Add<CutCubeSlider>("CutCube");
        // The cube's target is its own transform, and its slider gets no listener here.
        cube.cutCube = cube.transform;
        cube.sliderX = Slider("CutCubeX", -200, 200, 0, null);
        // CutX_Runtime sits on the same object and targets only the male head.
        cube.gameObject.AddComponent<CutX_Runtime>().targetRenderer = male;

        var strip = Add<RuntimeSTLModel>("StripModel");
        strip.helmetMaterial = new Material(Shader.Find("Standard")) { name = "StripMaterial" };
        var cutter = strip.gameObject.AddComponent<CutterControl>();
        cutter.model = strip;
        // The path typed into StripModelPath goes to ImportSTL when the edit ends.
        Field("StripModelPath", strip.ImportSTL);
        // SetStripY receives the slider's value directly.
        Slider("StripY", -200, 200, 0, cutter.SetStripY);
        Button("StripOff", cutter.DisableStrip);

        // The box sits so that the slider ranges of RezacKontroller sweep a helmet at the origin.
        var rezac = Add<BoxCollider>("Rezac", Vector3.zero, Add<Transform>("RezacRoot", new Vector3(148, 187, 378)));
        // With the collider's default size of one, this scale makes a 400 by 5 by 400 slab, placed
        // by RezacRoot at (148, 187, 378).
        rezac.transform.localScale = new Vector3(400, 5, 400);
        var kontroller = Add<RezacKontroller>("BoxCutter");
        var boxCutter = kontroller.gameObject.AddComponent<PerfectBoxCutter>();
        // RezacKontroller and PerfectBoxCutter hold the same collider.
        boxCutter.cutBox = kontroller.rezacCollider = rezac;
        kontroller.rezacObject = rezac.gameObject;
        // These five sliders run from 0 to 1 and get no listener here.
        kontroller.debljinaSlider = Slider("Debljina", 0, 1, 0, null);
        kontroller.xOsSlider = Slider("XOs", 0, 1, 0, null);
        kontroller.yOsSlider = Slider("YOs", 0, 1, 0, null);
        kontroller.zOsSlider = Slider("ZOs", 0, 1, 0, null);
        kontroller.rotacijaSlider = Slider("Rotacija", 0, 1, 0, null);
        Button("RezacX", kontroller.AktivirajXOs);
        Button("RezacY", kontroller.AktivirajYOs);
        Button("RezacZ", kontroller.AktivirajZOs);
        // These three buttons call PerfectBoxCutter when clicked, while RezacKontroller keeps
        // references to them.
        kontroller.previewButton = Button("Preview", boxCutter.Preview);
        kontroller.exportButton = Button("ExportStrip", boxCutter.Export);
        kontroller.cancelButton = Button("CancelCut", boxCutter.Cancel);

        var slicer = Add<SlicerExporter>("Slicer");
        // Only the two heads are listed for export.
        slicer.objectsToExport = new List<GameObject> { male.gameObject, female.gameObject };
        Button("ExportPrusa", slicer.ExportToSTLAscii);

        var help = Add<HowToUseImage>("HowToUse");
        // CloseHelp is a child of HowToUse, so it is inactive in hierarchy whenever that object
        // is.
        Button("CloseHelp", help.HideImage, help.transform);
        Button("Help", help.ShowImage);

        var app = Add<AppManager>("App");
        Button("Restart", app.RestartCurrentScene);
        Button("Quit", app.QuitApplication);
    }

    static void CanvasSample()
    {
        var image = Add<RawImage>("Image");
        var output = Add<Text>("Output");
        // These buttons get no listener here; each carries a sample component on its own object,
        // given the image or text it writes to.
        Button("OpenImage", null).gameObject.AddComponent<CanvasSampleOpenFileImage>().output = image;
        Button("OpenText", null).gameObject.AddComponent<CanvasSampleOpenFileText>().output = output;
        Button("OpenTexts", null).gameObject.AddComponent<CanvasSampleOpenFileTextMultiple>().output = output;
        Button("SaveImage", null).gameObject.AddComponent<CanvasSampleSaveFileImage>().output = output;
        Button("SaveText", null).gameObject.AddComponent<CanvasSampleSaveFileText>().output = output;
    }

    // A new object, under parent when one is given, carrying a T (its own Transform for T = Transform).
    static T Add<T>(string name, Vector3 localPosition = default, Transform parent = null) where T : Component
    {
        var g = new GameObject(name);
        // A null parent leaves the object at the root.
        g.transform.SetParent(parent);
        g.transform.localPosition = localPosition;
        // A GameObject already has a Transform, so for T = Transform the existing one is returned
        // instead of a second one being added.
        return typeof(T) == typeof(Transform) ? g.transform as T : g.AddComponent<T>();
    }

    static Renderer Head(string name, Vector3 size)
    {
        var filter = Add<MeshFilter>(name);
        // Each head gets its own box mesh.
        filter.sharedMesh = Box(size);
        var renderer = filter.gameObject.AddComponent<MeshRenderer>();
        // The material is named after its head, for example MaleHeadMaterial.
        renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = name + "Material" };
        return renderer;
    }

    // A placeholder box: 8 corners and 12 triangles, centred on its origin.
    static Mesh Box(Vector3 size)
    {
        // Bits 0, 1 and 2 of the corner index choose the signs of x, y and z: corner 5 (binary
        // 101) is (+x/2, -y/2, +z/2).
        var corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
            corners[i] = Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
        // Six quads of four corner indices; each quad a,b,c,d becomes triangles a,b,c and a,c,d,
        // so 0,2,3,1 gives 0,2,3 and 0,3,1, for 12 triangles and 36 indices.
        int[] faces = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 4, 6, 2, 1, 3, 7, 5, 0, 1, 5, 4, 2, 6, 7, 3 };
        var triangles = new List<int>();
        for (int f = 0; f < faces.Length; f += 4)
            triangles.AddRange(new[] { faces[f], faces[f + 1], faces[f + 2], faces[f], faces[f + 2], faces[f + 3] });
        return new Mesh { vertices = corners, triangles = triangles.ToArray() };
    }

    // Each control carries a Graphic, as Unity's carry an image, so that it can be dimmed.
    static Button Button(string name, UnityAction onClick, Transform parent = null)
    {
        var button = Add<Button>(name, Vector3.zero, parent);
        button.gameObject.AddComponent<Graphic>();
        // A null onClick leaves the button without a listener, as with CanvasSample's buttons.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Slider Slider(string name, float min, float max, float start, UnityAction<float> onValueChanged)
    {
        var slider = Add<Slider>(name);
        slider.gameObject.AddComponent<Graphic>();
        slider.minValue = min;
        slider.maxValue = max;
        // The listener is added after the start value is set, so setting the start value calls no
        // handler.
        slider.value = start;
        if (onValueChanged != null) slider.onValueChanged.AddListener(onValueChanged);
        return slider;
    }

    static TMP_InputField Field(string name, UnityAction<string> onEndEdit)
    {
        var field = Add<TMP_InputField>(name);
        if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    // A helmet slider with its input beside it and its nudge buttons NAME+ and NAME-.
    static (Slider, TMP_InputField) HelmetAxis(string name, float min, float max, UnityAction<float> onSlider,
        UnityAction<string> onInput, Action<float> nudge)
    {
        Button(name + "+", () => nudge(1f));
        Button(name + "-", () => nudge(-1f));
        // Ranges that go below zero start at 0 and the scale ranges start at 1; the field is named
        // "Input" plus the axis name, for example InputMoveX.
        return (Slider(name, min, max, min < 0 ? 0 : 1, onSlider), Field("Input" + name, onInput));
    }
}
