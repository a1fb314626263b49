// The start: loads the Menu scene as the game's first scene, then runs the frame loop on typed
// commands, one a line (see README): wait N, tap, key NAME, click PATH, drag DX, show PATH, quit.
using System;
using System.Globalization;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads commands from standard input until end of input or a quit command. Blank lines and
    /// lines starting with # are skipped, and every other line is echoed before it runs.
    /// </summary>
    public static void Main()
    {
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Host.Print("> " + line);
            if (!Run(line)) break;
        }
    }

    /// <summary>
    /// Runs one command; false on quit.
    /// </summary>
    public static bool Run(string line)
    {
        // Splits at the first space only, so everything after the command word, spaces included,
        // becomes one argument. A missing argument becomes "".
        string[] words = line.Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                // A non-numeric count makes int.Parse throw.
                Host.Frames(int.Parse(arg));
                break;
            case "tap":
                // tap, key and click each advance one frame after acting; drag and show advance
                // none.
                Tap();
                Host.Frames(1);
                break;
            case "key":
                Host.Key(arg);
                Host.Frames(1);
                break;
            case "click":
                if (!Host.Click(Host.Find(arg))) Host.Print("no active object at " + arg);
                Host.Frames(1);
                break;
            case "drag":
                // drag always moves MapScroll, with its distance parsed in the invariant culture.
                Host.Drag(Host.Find("MapScroll"), float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "show":
                GameObject g = Host.Find(arg);
                Host.Print(g == null ? "no active object at " + arg : Show(g));
                break;
            case "quit":
                return false;
            default:
                Host.Print("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// A touch on the screen: the game reads it through Input, and a full-screen raycast target
    /// that takes pointer-downs (the intro comic) gets it too.
    /// </summary>
    public static void Tap()
    {
        // Beyond Host.Tap, every active object that qualifies gets a pointer-down, not just the
        // topmost one. It qualifies if it has an Image that takes raycasts and a RectTransform at
        // least the screen's width and height.
        Host.Tap();
        foreach (GameObject g in Host.Objects())
        {
            Image image = g.GetComponent<Image>();
            if (!g.activeInHierarchy || image == null || !image.raycastTarget) continue;
            if (!(g.transform is RectTransform rt) || rt.sizeDelta.x < Screen.width || rt.sizeDelta.y < Screen.height) continue;
            foreach (IPointerDownHandler h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(null));
        }
    }

    public static string Show(GameObject g)
    {
        StringBuilder s = new StringBuilder();
        Transform t = g.transform;
        s.AppendFormat("{0} active={1} position={2} local={3} scale={4}", g.name, g.activeInHierarchy, t.position, t.localPosition, t.localScale);
        Describe(g, s, "");
        return s.ToString();
    }

    /// <summary>
    /// A component can add one fragment from each if chain. Text is tested before Graphic because
    /// Text is itself a Graphic. An object's line is written only if it has something to report or
    /// is the root, but its active children are still visited, indented two spaces per level.
    /// Inactive children are skipped along with their subtrees.
    /// </summary>
    static void Describe(GameObject g, StringBuilder s, string indent)
    {
        StringBuilder line = new StringBuilder();
        foreach (Component c in g.GetComponents<Component>())
        {
            if (c is CanvasGroup cg) line.AppendFormat(" alpha={0:F2}", cg.alpha);
            else if (c is Text text) line.AppendFormat(" text=\"{0}\" text.a={1:F2}", text.text, text.color.a);
            else if (c is Graphic gr) line.AppendFormat(" {0}.a={1:F2}", c.GetType().Name, gr.color.a);
            if (c is Spine.Unity.SkeletonGraphic sg && sg.enabled && sg.AnimationState.GetCurrent(0) != null) line.AppendFormat(" anim={0}", sg.AnimationState.GetCurrent(0).Animation.Name);
            else if (c is Button b && !b.interactable) line.Append(" not-interactable");
            else if (c is Scrollbar bar) line.AppendFormat(" value={0:F3}", bar.value);
            else if (c is ParticleSystem ps) line.AppendFormat(" particles={0}", ps.isPlaying ? "playing" : "stopped");
            else if (c is Rigidbody2D rb) line.AppendFormat(" velocity={0}", rb.velocity);
            else if (c is Spine.Unity.SkeletonAnimation sa && sa.state.GetCurrent(0) != null) line.AppendFormat(" anim={0}", sa.state.GetCurrent(0).Animation.Name);
            else if (c is AudioSource a) line.AppendFormat(" clip={0} playing={1} volume={2:F2}", a.clip == null ? "none" : a.clip.name, a.isPlaying, a.volume);
        }
        if (line.Length > 0 || indent.Length == 0) s.Append("\n" + indent + "- " + g.name + line);
        for (int i = 0; i < g.transform.childCount; i++)
        {
            GameObject child = g.transform.GetChild(i).gameObject;
            if (child.activeInHierarchy) Describe(child, s, indent + "  ");
        }
    }
}
