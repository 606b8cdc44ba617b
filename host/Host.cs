// The console host: it does the engine's part. It builds the game scene (or, with "examples", the
// TouchScript examples scene) in code, runs the player loop at 60 frames a second of game time and
// reads one command a line until "quit" or the end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TouchScript;
using TouchScript.Behaviors.Cursors;
using TouchScript.Gestures;
using TouchScript.Pointers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// One frame is one sixtieth of a second of game time, whatever the wall clock does.
    /// </summary>
    public const float FrameTime = 1f / 60;

    private readonly EventSystem eventSystem;
    /// <summary>
    /// Objects listed by the last look, in the order printed, so that "tap 3" means the third line.
    /// </summary>
    private List<GameObject> shown = new List<GameObject>();
    /// <summary>
    /// Counts up with every press, so each pointer gets a new id.
    /// </summary>
    private int pointerCount;

    // Loads the scene: the old one goes, the new one is built and runs its first frames.
    public Host(Func<EventSystem> buildScene, float seconds = 1)
    {
        // The player loop is reset before building, so objects from the previous scene do not keep
        // running.
        PlayerLoop.Reset();
        eventSystem = buildScene();
        // At least one frame always runs, even for a zero or negative time.
        Wait(Math.Max(seconds, FrameTime));
    }

    public static int Main(string[] args)
    {
        bool examples = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "examples": examples = true; break;
                // A when clause that fails, such as a missing or unknown platform, falls to
                // default and prints the usage.
                case "--platform" when i + 1 < args.Length && Enum.TryParse(args[i + 1], out RuntimePlatform platform): Application.platform = platform; i++; break;
                case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                // The index is advanced past the file name, so it is not read as another option.
                case "--prefs" when i + 1 < args.Length: PlayerPrefs.path = args[++i]; break;
                case "--seed" when i + 1 < args.Length && int.TryParse(args[i + 1], out int seed): UnityEngine.Random.InitState(seed); i++; break;
                default:
                    Console.Error.WriteLine("usage: host [examples] [--platform IPhonePlayer|Android|...] [--offline] [--prefs FILE] [--seed N]");
                    return 2;
            }
        }
        // The examples scene settles for a single frame, the game scene for one second (60
        // frames).
        var host = examples ? new Host(ExamplesScene.Build, FrameTime) : new Host(GameScene.Build);
        Console.WriteLine("Commands: look, tap N|PATH, hold N|PATH SECONDS, wait SECONDS" + (examples ? ", drag N|PATH DX DY, twist N|PATH DEGREES" : "") + ", quit.");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") host.Run(line);
        return 0;
    }

    public void Run(string line)
    {
        // Repeated spaces are dropped, so "tap   2" works like "tap 2".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "look": Look(); break;
                case "wait": Wait(Number(words, 1)); break;
                case "tap": Hold(Target(words), 0); break;
                case "hold": Hold(Target(words), Number(words, 2)); break;
                case "drag": Drag(Target(words), new Vector2(Number(words, 2), Number(words, 3))); break;
                case "twist": Twist(Target(words), Number(words, 2)); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
        }
    }

    private static float Number(string[] words, int index)
    {
        // Invariant culture makes "1.5" parse the same whatever the machine's locale.
        if (words.Length <= index || !float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float n))
        {
            throw new ArgumentException("expected a number after: " + string.Join(" ", words.Take(index)));
        }
        return n;
    }

    // A number from the last look, or a path from a root.
    private GameObject Target(string[] words)
    {
        if (words.Length < 2) throw new ArgumentException(words[0] + " needs N or PATH");
        // A word that parses as an integer is always taken as a 1-based index into the last look;
        // a number out of range gives null, and anything else is looked up as a path.
        GameObject go = int.TryParse(words[1], out int n) ? (n >= 1 && n <= shown.Count ? shown[n - 1] : null) : GameObject.Find(words[1]);
        // Inactive objects are refused even when found by path, so only what could be touched is
        // reachable.
        if (go == null || !go.activeInHierarchy) throw new ArgumentException("nothing to touch at " + words[1] + " (look again)");
        return go;
    }

    public void Wait(float seconds)
    {
        // Frames run for the rounded number of frame times: 0.5 s gives 30 frames, and anything
        // under half a frame gives none.
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++) PlayerLoop.Frame(FrameTime);
    }

    /// <summary>
    /// The examples scene has no EventSystem, so input is on there whenever there is none.
    /// </summary>
    private bool InputOn => eventSystem == null || eventSystem.enabled;

    // Pointer down on the object: its EventTrigger and, through the touch layers, its gestures.
    public Pointer Press(GameObject target, Vector2 position)
    {
        if (!InputOn)
        {
            Console.WriteLine("(input is off)");
            return null;
        }
        // The EventTrigger fires before the pointer reaches TouchManager, so a pointer-down
        // handler runs first.
        Trigger(target, EventTriggerType.PointerDown);
        var pointer = new Pointer(++pointerCount, null, position, target);
        TouchManager.Press(pointer);
        return pointer;
    }

    // Pointer up: a button clicks and a toggle flips.
    public void Release(GameObject target, Pointer pointer)
    {
        // A press refused while input was off returns null, and the release is then skipped.
        if (pointer == null) return;
        // TouchManager always gets the release, so gestures end even if input was turned off
        // during the hold; clicks, toggles and pointer-up entries only fire while input is on.
        TouchManager.Release(pointer);
        if (!InputOn) return;
        Trigger(target, EventTriggerType.PointerUp);
        Button button = target.GetComponent<Button>();
        // A click fires on release only if the button is active, enabled and interactable; where
        // the pointer ended is not checked.
        if (button != null && button.isActiveAndEnabled && button.interactable) button.onClick.Invoke();
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable) toggle.isOn = !toggle.isOn;
    }

    private static void Trigger(GameObject target, EventTriggerType type)
    {
        EventTrigger trigger = target.GetComponent<EventTrigger>();
        if (trigger == null || !trigger.isActiveAndEnabled) return;
        // Entries for other event types are skipped, and each matching entry gets a fresh, empty
        // BaseEventData.
        foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type)) entry.callback.Invoke(new BaseEventData());
    }

    public void Hold(GameObject target, float seconds)
    {
        Pointer pointer = Press(target, target.transform.position);
        // A tap holds for one frame, so the press is seen before the release.
        Wait(Math.Max(seconds, FrameTime));
        Release(target, pointer);
        // One more frame after the release lets the scene react before the next command.
        PlayerLoop.Frame(FrameTime);
    }

    // The pointer moves over half a second, a step a frame.
    private void Move(GameObject target, Vector2 start, Func<float, Vector2> path)
    {
        Pointer pointer = Press(target, start);
        if (pointer == null) return;
        // Steps 1 to 30 run t from 1/30 to 1, so the last move lands exactly on path(1).
        for (int i = 1; i <= 30; i++)
        {
            TouchManager.Move(pointer, path(i / 30f));
            PlayerLoop.Frame(FrameTime);
        }
        Release(target, pointer);
        PlayerLoop.Frame(FrameTime);
    }

    public void Drag(GameObject target, Vector2 delta)
    {
        Vector2 start = target.transform.position;
        // The drag starts at the object's position and moves in a straight line; a delta of (3, 0)
        // moves it 0.1 a frame.
        Move(target, start, t => start + delta * t);
    }

    // One pointer circles the object's position by the given degrees.
    public void Twist(GameObject target, float degrees)
    {
        Vector2 center = target.transform.position;
        // The pointer starts one unit right of the centre, which matches path(0), and follows a
        // circle of radius 1; 90 degrees ends at centre plus (0, 1).
        Move(target, center + new Vector2(1, 0), t => center + new Vector2(Mathf.Cos(degrees * t * Mathf.Deg2Rad), Mathf.Sin(degrees * t * Mathf.Deg2Rad)));
    }

    // A numbered line for each active object that shows text or a picture, or takes a tap.
    public void Look()
    {
        // Objects under a disabled canvas are left out; objects with no canvas above them pass,
        // because a null result does not equal false.
        var lines = PlayerLoop.ActiveObjects().Where(go => go.transform.GetComponentInParent<Canvas>()?.enabled != false)
            .Select(go => (go, text: Describe(go))).Where(line => line.text != "").ToList();
        // The numbered list is replaced on every look, so numbers from an older look stop
        // applying.
        shown = lines.Select(line => line.go).ToList();
        for (int i = 0; i < lines.Count; i++) Console.WriteLine((i + 1) + ". " + PlayerLoop.PathOf(lines[i].go) + " " + lines[i].text);
    }

    public IReadOnlyList<GameObject> Shown => shown;

    public static string Describe(GameObject go)
    {
        var parts = new List<string>();
        CatController cat = go.transform.GetComponentInParent<CatController>();
        // Only the cat's body object gets the cat summary; its other parts fall through to the
        // checks below.
        if (cat != null && cat.body.gameObject == go) parts.Add(DescribeCat(cat));
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text;
        if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text + "\"");
        Sprite sprite = go.GetComponent<SpriteRenderer>()?.sprite ?? go.GetComponent<Image>()?.sprite;
        // Sprites inside a cat are not listed as pictures, so cat parts do not flood the look.
        if (sprite != null && cat == null) parts.Add("picture " + sprite.name);
        Button button = go.GetComponent<Button>();
        if (button != null) parts.Add(button.interactable && button.enabled ? "[button]" : "[button, disabled]");
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) parts.Add(toggle.isOn ? "[toggle on]" : "[toggle off]");
        if (go.GetComponent<EventTrigger>() != null) parts.Add("[press and hold]");
        Gesture g = go.GetComponent<Gesture>();
        if (g != null && g.enabled) parts.Add("[touch]");
        // Position and angle are shown for gestures other than PressGesture, such as the draggable
        // and twistable ones; the angle is the rounded local z rotation.
        if (g != null && !(g is PressGesture)) parts.Add("at " + go.transform.position + ", turned " + Mathf.RoundToInt(go.transform.localEulerAngles.z) + "°");
        // Only mesh objects, such as the colour circles, report the material colour and the x
        // scale, written with at most two decimals.
        if (go.GetComponent<MeshRenderer>() is MeshRenderer mesh) parts.Add("colour #" + ColorUtility.ToHtmlStringRGB(mesh.sharedMaterial.color) + ", size " + go.transform.localScale.x.ToString("0.##"));
        string gauge = GameScene.Gauge(go);
        if (gauge != null) parts.Add(gauge);
        if (go.GetComponent<PointerCursor>() != null) parts.Add("cursor");
        return string.Join(" ", parts);
    }

    // The colours that tell a cat from the others, and how it is now.
    private static string DescribeCat(CatController cat)
    {
        // Colours are printed as #RRGGBB, with alpha left out.
        Func<SpriteRenderer, string> hex = r => "#" + ColorUtility.ToHtmlStringRGB(r.color);
        string s = "cat: body " + hex(cat.body) + ", ears " + hex(cat.earL) + " " + hex(cat.earR);
        // Only patterns whose own object is active are listed, by name and colour.
        foreach (SpriteRenderer p in cat.pattern.patternList.Where(p => p.gameObject.activeSelf)) s += ", " + p.name + " " + hex(p);
        // If the item has no sprite, the name prints as empty after "wears".
        if (cat.bodyItem.gameObject.activeSelf) s += ", wears " + cat.bodyItem.sprite?.name;
        if (cat.faceItem.gameObject.activeSelf) s += ", face " + cat.faceItem.sprite?.name;
        if (cat.face.shock.gameObject.activeSelf) s += " (shocked)";
        if (cat.IsFreeze()) s += " (frozen)";
        if (cat.hint.activeSelf) s += " (hint!)";
        return s;
    }
}
