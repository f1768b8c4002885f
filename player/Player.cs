/*
 * Drives the program from the console: Run registers every scene of Scenes.All with Engine, loads
 * the scene named by the first argument, then reads commands line by line until Engine.quit is set
 * or input ends. Command splits each line into a verb and its arguments and acts on a named UI
 * control or on Input. Every line that is not blank is followed by at least one Engine frame.
 * Control looks up a control by object name and returns it only if it is usable, printing why not
 * otherwise. The show and list commands describe objects through Describe, Value and the short
 * formatters, which round numbers with F.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: loads a scene, then reads one command a line from standard input and runs one frame
/// after each, until the app quits or the input ends.
/// </summary>
public static class Player
{
    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" reads and prints the
    /// same whatever the machine's locale, where a comma-decimal culture would reject it.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main(string[] args) => Run(args);

    public static void Run(string[] args)
    {
        Engine.Reset();
        // Each scene is registered as a wrapper that prints "Scene NAME" before running its
        // builder, so the output shows every load; each foreach pass has its own scene variable,
        // so every wrapper keeps its own pair.
        foreach (var scene in Scenes.All)
            Engine.scenes[scene.Key] = () => { Console.WriteLine("Scene " + scene.Key); scene.Value(); };
        // The desktop that an export to the Desktop folder expects.
        Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);
        // Without an argument the run starts in Intro; "Main" or "CanvasSample" as the first
        // argument opens that scene directly.
        Engine.LoadScene(args.Length > 0 ? args[0] : "Intro");
        Frame();

        string line;
        // ReadLine gives null at the end of input, which ends the run just as a quit does.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped without running a frame.
            if (line.Trim() == "") continue;
            try
            {
                Command(line.Trim());
            }
            catch (Exception e)
            {
                // Handlers reached through reflection arrive wrapped in TargetInvocationException;
                // unwrapping logs the handler's own exception. A failing command does not end the
                // loop.
                Engine.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
            // Every command that is not blank, even an unknown or failed one, is followed by a
            // frame.
            Frame();
        }
    }

    // A newly loaded scene runs its first frame before the user can act on it, as in Unity.
    static void Frame()
    {
        // The do-while always runs one frame and keeps going while Engine.fresh is set, so a scene
        // loaded during a frame also gets its first frame before the next command is read.
        do Engine.Frame();
        while (Engine.fresh && !Engine.quit);
    }

    static void Command(string line)
    {
        // The verb is the text before the first space, and rest is everything after it; words
        // drops empty pieces, so "slide SizeX  40" gives rest "SizeX  40" and words ["SizeX",
        // "40"].
        string verb = line.Split(' ')[0];
        string rest = line.Substring(verb.Length).Trim();
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (verb)
        {
            case "click":
                // click takes the whole rest as the name, so a name may contain spaces; a refused
                // control yields null and nothing is invoked.
                Control<Button>(rest)?.onClick.Invoke();
                break;
            case "slide":
                // A missing argument indexes past the end of words and throws, as Number does on
                // text that is not a number; Run logs either.
                Slider slider = Control<Slider>(words[0]);
                if (slider != null) slider.value = Number(words[1]);
                break;
            case "type":
                // Only the first space separates name from text, so "type PresetName My head" sets
                // PresetName to "My head"; the text is then passed to onEndEdit, as when an edit
                // ends.
                string name = rest.Split(' ')[0], text = rest.Substring(name.Length).TrimStart();
                TMP_InputField field = Control<TMP_InputField>(name);
                if (field == null) break;
                field.text = text;
                field.onEndEdit.Invoke(text);
                break;
            case "pick":
                TMP_Dropdown dropdown = Control<TMP_Dropdown>(words[0]);
                if (dropdown != null) dropdown.value = int.Parse(words[1], Invariant);
                break;
            case "drag":
                // drag presses the left button and sets both mouse axes before the frame that
                // follows the command.
                Input.leftButton = true;
                Input.axes["Mouse X"] = Number(words[0]);
                Input.axes["Mouse Y"] = Number(words[1]);
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = Number(words[0]);
                break;
            case "wait":
                // wait turns seconds into frames by rounding against Engine.frameTime: with a
                // frame time of 0.02, "wait 0.5" runs 25 frames, stopping early on quit. A zero or
                // negative time runs none; the usual frame after the command still follows.
                for (int i = (int)Math.Round(Number(words[0]) / Engine.frameTime); i > 0 && !Engine.quit; i--) Engine.Frame();
                break;
            case "show":
                GameObject shown = Find(rest);
                if (shown == null) Console.WriteLine("No object named " + rest + ".");
                else Show(shown);
                break;
            case "list":
                Console.WriteLine("Scene " + Engine.activeScene + ":");
                // Only root objects start the listing; List then walks each one's children, two
                // spaces deeper per level.
                foreach (GameObject g in Engine.objects.Where(o => o.transform.parent == null)) List(g.transform, "  ");
                break;
            default:
                Console.WriteLine("Commands: click, slide, type, pick, drag, scroll, wait, show, list.");
                break;
        }
    }

    static float Number(string s) => float.Parse(s, Invariant);

    /// <summary>
    /// Names must match exactly; when several objects share a name, every command reaches only the
    /// first one in Engine.objects.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);

    // As in Unity, an inactive or non-interactable control does not respond.
    static T Control<T>(string name) where T : Selectable
    {
        // g?. gives null when no object has the name, so a missing object and a missing component
        // print the same message. The checks run in order: missing, inactive in hierarchy, not
        // interactable.
        GameObject g = Find(name);
        T control = g?.GetComponent<T>();
        if (control == null) Console.WriteLine("No " + typeof(T).Name + " named " + name + ".");
        else if (!g.activeInHierarchy) Console.WriteLine(name + " refuses: it is inactive.");
        else if (!control.interactable) Console.WriteLine(name + " refuses: it is not interactable.");
        else return control;
        return null;
    }

    static void List(Transform t, string indent)
    {
        // Only an object's own active flag is marked, so the child of an inactive parent is listed
        // without "(inactive)"; show reports both flags.
        Console.WriteLine(indent + t.gameObject.name + (t.gameObject.activeSelf ? "" : " (inactive)"));
        foreach (Transform child in t.children) List(child, indent + "  ");
    }

    static void Show(GameObject g)
    {
        Transform t = g.transform;
        Console.WriteLine(g.name + ": active " + g.activeSelf + ", in hierarchy " + g.activeInHierarchy);
        Console.WriteLine("  position " + V(t.position) + ", local " + V(t.localPosition) + ", rotation "
            + V(t.localEulerAngles) + ", scale " + V(t.localScale));
        // Transform is left out because its values are printed on the line above.
        foreach (Component c in g.components.Where(c => !(c is Transform)))
            Console.WriteLine("  " + c.GetType().Name + ": " + Describe(c));
    }

    static string Describe(Component c)
    {
        // A case already covered by an earlier one is a compile error, so derived types such as
        // TMP_Text must stay above their base Graphic.
        switch (c)
        {
            case Slider s:
                return "value " + F(s.value) + " (" + F(s.minValue) + ".." + F(s.maxValue) + "), interactable " + s.interactable;
            case Button b:
                return "interactable " + b.interactable + ", colour " + Value(b.colors.normalColor);
            case TMP_InputField i:
                return "text \"" + i.text + "\", interactable " + i.interactable;
            case TMP_Dropdown d:
                return "value " + d.value + ", options [" + string.Join(", ", d.options.Select(o => o.text)) + "]";
            case TMP_Text text:
                return "text \"" + text.text + "\"";
            case Text text:
                return "text \"" + text.text + "\"";
            case RawImage r:
                return r.texture == null ? "no texture" : "texture " + r.texture.width + " x " + r.texture.height;
            case Graphic graphic:
                return "alpha " + F(graphic.color.a);
            case CanvasGroup group:
                return "alpha " + F(group.alpha);
            case MeshFilter f:
                // triangles holds three indices per triangle, so its length divided by three is
                // the triangle count.
                return f.sharedMesh == null ? "no mesh" : f.sharedMesh.vertices.Length + " vertices, "
                    + f.sharedMesh.triangles.Length / 3 + " triangles, bounds " + B(f.sharedMesh.bounds);
            case Renderer r:
                // Shows the material as assigned, the renderer's own copy if one has been made,
                // and the property-block values set through SetPropertyBlock.
                return "material " + M(r.assigned) + "; own instance " + (r.instance == null ? "none" : M(r.instance))
                    + "; property block {" + Values(r.block) + "}; bounds " + B(r.bounds);
            case BoxCollider box:
                return "size " + V(box.size);
            case Camera camera:
                return "depth texture mode " + camera.depthTextureMode;
            default:
                // Any other component lists its public instance fields by reflection, leaving out
                // those declared on UnityEngine.Object itself, each formatted by Value.
                return string.Join(", ", c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => f.DeclaringType != typeof(UnityEngine.Object)).Select(f => f.Name + " " + Value(f.GetValue(c))));
        }
    }

    static string Value(object v)
    {
        switch (v)
        {
            case null: return "none";
            case float f: return F(f);
            // This uses UnityEngine.Object's own equality, so an object that compares equal to
            // null prints "none" before a later case could read its name.
            case UnityEngine.Object o when o == null: return "none";
            case Component c: return c.gameObject.name;
            case UnityEngine.Object o: return o.name;
            case string s: return "\"" + s + "\"";
            case Color c: return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ")";
            // string is matched earlier because it is also IEnumerable; other lists and arrays are
            // formatted element by element, recursively.
            case IEnumerable list: return "[" + string.Join(", ", list.Cast<object>().Select(Value)) + "]";
            default: return Convert.ToString(v, Invariant);
        }
    }

    static string M(Material m) => m == null ? "none" : m.name + " {" + Values(m.values) + "}";

    static string Values(System.Collections.Generic.IDictionary<string, float> values) =>
        string.Join(", ", values.Select(kv => kv.Key + " " + F(kv.Value)));

    static string B(Bounds b) => "centre " + V(b.center) + " size " + V(b.size);

    static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";

    static string F(float f)
    {
        // The float is rounded as a double to three decimals, halves away from zero, so 1.23456
        // prints "1.235". A small negative such as -0.0004 becomes negative zero, which prints
        // "-0" and is replaced by "0".
        string s = Math.Round(f, 3, MidpointRounding.AwayFromZero).ToString(Invariant);
        return s == "-0" ? "0" : s;
    }
}
