// The start's input and screen: turns typed commands into frames, clicks, taps and keys, and prints what is on the
// screen. Unity's part, not the game's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Owns a freshly built scene and drives it one typed command at a time. A wait runs whole frames
/// of FrameTime, a click runs a named button only when it is pressable, a tap or drag goes to the
/// player only while GameInput is pressable, and look prints what is shown. Both the pressable
/// check and the listing rest on one draw order, in which later objects draw over earlier ones and
/// active covers hide what came before them.
/// </summary>
public class Session
{
    public const float FrameTime = 1f / 60;
    public readonly Scene Scene;
    readonly TextWriter output;

    public Session(TextWriter output)
    {
        this.output = output;
        Scene = Scene.Build();
    }

    /// <summary>
    /// Runs one command; false once the game has quit.
    /// </summary>
    public bool Execute(string line)
    {
        // Empty entries are dropped, so a blank line gives no words and falls into the null case.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "wait":
                // The frame count is the seconds divided by FrameTime and rounded, so wait 0.5
                // runs 30 frames; the loop also stops once a quit is requested, and a missing or
                // non-numeric argument throws.
                for (int i = 0; i < Math.Round(Number(words[1]) / FrameTime) && !StandIn.QuitRequested; i++) StandIn.RunFrame(FrameTime);
                break;
            case "click": Click(words[1]); break;
            case "tap":
            case "drag":
                var pointer = new PointerEventData { position = new Vector2(Number(words[1]), Number(words[2])) };
                // Taps are checked against the same covers as buttons, so an active menu fade
                // blocks them.
                if (!Pressable(Scene.GameInput)) output.WriteLine("the game is covered");
                else if (words[0] == "tap") Scene.Player.HandlePointerDown(pointer);
                else Scene.Player.HandleDrag(pointer);
                break;
            // Key names match KeyCode ignoring case; an unknown name throws.
            case "key": StandIn.PressKey(Enum.Parse<KeyCode>(words[1], true)); break;
            case "background": StandIn.SendApplicationPause(true); break;
            case "foreground": StandIn.SendApplicationPause(false); break;
            case "look": Look(); break;
            default: output.WriteLine("commands: wait SECONDS, click NAME, tap X Y, drag X Y, key NAME, background, foreground, look"); break;
        }
        // Returning false ends Program's read loop.
        return !StandIn.QuitRequested;
    }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same under any locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// The scene's buttons, and the level buttons that the level select page made, named by their level number.
    /// </summary>
    IEnumerable<(string name, GameObject obj, Action action)> Buttons() => Scene.Buttons.Concat(
        StandIn.RootObjects.SelectMany(r => r.GetComponentsInChildren<LevelButton>()).Select(b =>
            ("Level" + ((int)typeof(LevelButton).GetField("levelId", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b) + 1), b.gameObject, (Action)b.HandeClick)));

    void Click(string name)
    {
        var buttons = Buttons().Where(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
        // The first pressable match wins; when none is pressable, the default tuple has a null
        // action.
        var button = buttons.FirstOrDefault(b => Pressable(b.obj));
        if (button.action != null) button.action();
        else if (buttons.Count == 0) output.WriteLine("no button " + name);
        else output.WriteLine(buttons.Any(b => b.obj.activeInHierarchy) ? name + " is covered" : name + " is hidden");
    }

    /// <summary>
    /// Shown, and no active overlay or raycast block drawn after it.
    /// </summary>
    bool Pressable(GameObject obj)
    {
        var order = DrawOrder();
        // A blocker counts only if it is active and drawn after the object, so it hides what lies
        // under it, never what is drawn on top.
        return obj.activeInHierarchy && !Scene.Blockers.Any(b => b.activeInHierarchy && order.IndexOf(b) > order.IndexOf(obj));
    }

    static List<GameObject> DrawOrder()
    {
        var order = new List<GameObject>();
        void Walk(GameObject obj)
        {
            // The walk lists a parent before its children, and the children in sibling order.
            order.Add(obj);
            foreach (Transform child in obj.transform)
                if (child.gameObject.activeSelf) Walk(child.gameObject);
        }
        // Inactive roots and subtrees are left out, so every listed object is active in the
        // hierarchy.
        foreach (var root in StandIn.RootObjects.Where(r => r.activeSelf)) Walk(root);
        return order;
    }

    static float Alpha(GameObject obj)
    {
        var alpha = obj.GetComponent<Graphic>()?.color.a ?? obj.GetComponent<SpriteRenderer>()?.color.a ?? 1;
        // Every CanvasGroup on the object and its ancestors is multiplied in; an image alpha of
        // 0.5 under a group at 0.5 gives 0.25.
        for (var t = obj.transform; t != null; t = t.parent)
            alpha *= t.GetComponent<CanvasGroup>()?.alpha ?? 1;
        return alpha;
    }

    /// <summary>
    /// Each active object with something to show, from the last opaque full-screen cover on, indented by hierarchy.
    /// </summary>
    void Look()
    {
        var order = DrawOrder();
        // With no opaque active cover this is -1, so the listing starts at 0.
        var first = order.FindLastIndex(o => Scene.Blockers.Contains(o) && Alpha(o) >= 0.99f);
        var depths = new Dictionary<GameObject, int>();
        var names = Buttons().ToLookup(b => b.obj, b => b.name);
        foreach (var obj in order.Skip(Math.Max(first, 0)))
        {
            var parts = new List<string>();
            var ball = obj.GetComponent<Ball>();
            var sprite = obj.GetComponent<SpriteRenderer>();
            var line = obj.GetComponent<LineRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
                parts.Add(ball != null ? "ball " + ball.ballColor?.name : "sprite " + sprite.sprite.name);
            if (obj.GetComponent<Image>()?.sprite is Sprite image) parts.Add("image " + image.name);
            if (obj.GetComponent<Text>() is Text text && text.text != "") parts.Add("\"" + text.text + "\"");
            if (line != null && line.enabled && line.positionCount > 1) parts.Add("line of " + line.positionCount + " points");
            var alpha = Alpha(obj);
            parts.AddRange(names[obj].Distinct().Select(n => "[click " + n + "]"));
            // Skipped objects get no depth, so their printed children indent under a printed
            // ancestor further up.
            if (parts.Count == 0 || alpha <= 0.001f) continue;
            if (alpha < 0.999f) parts.Add("alpha " + alpha.ToString("0.00", CultureInfo.InvariantCulture));
            var parent = obj.transform.parent;
            while (parent != null && !depths.ContainsKey(parent.gameObject)) parent = parent.parent;
            depths[obj] = parent == null ? 0 : depths[parent.gameObject] + 1;
            // Canvas objects sit in world space scaled to the camera's view, so the same
            // projection gives their pixel positions.
            var screen = Camera.main.WorldToScreenPoint(obj.transform.position);
            output.WriteLine($"{new string(' ', 2 * depths[obj])}{obj.name}: {string.Join(", ", parts)} at ({Mathf.RoundToInt(screen.x)}, {Mathf.RoundToInt(screen.y)})");
        }
    }
}
