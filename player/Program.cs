// The program's start: does the engine's part. Builds scene 0, runs the frame loop at about 60
// frames a second and takes typed commands, one a line (see README).
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The frame length in seconds. Each frame moves the engine clock on by this much, whatever the
    /// real time, and Main sleeps to keep roughly this pace.
    /// </summary>
    private const float FrameTime = 1 / 60f;

    public static void Main()
    {
        Scenes.Register();
        Application.quitting += () => Environment.Exit(0);
        // A background thread reads lines into this queue, so the frame loop never blocks on
        // Console.ReadLine. CompleteAdding at the end of input lets the loop finish.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) { lines.Add(line); }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Engine.Load(0);
        float waitUntil = 0;
        Stopwatch clock = Stopwatch.StartNew();
        // The loop goes on until input has closed and every queued line has been taken. It then
        // keeps running until any pending wait has passed, so a trailing "wait 2" still plays two
        // seconds of frames.
        for (int frame = 1; !lines.IsCompleted || Time.time < waitUntil; frame++)
        {
            Engine.Frame(FrameTime, () =>
            {
                // Commands run in the frame's input step, after Awake and Start and before Update.
                // After a wait, no more lines are taken until Time.time reaches waitUntil: "wait
                // 0.5" at time 2.0 sets 2.5, so the next line runs about 30 frames later. Other
                // commands return null and leave waitUntil unchanged. If a command throws,
                // Engine.Run logs it and that frame reads no more lines.
                while (Time.time >= waitUntil && lines.TryTake(out string line)) { waitUntil = Command(line) ?? waitUntil; }
            });
            // How many milliseconds the loop is ahead of real time. At frame 60 the target is 1000
            // ms, so with 980 ms elapsed it sleeps 20. When the loop is behind it does not sleep,
            // and frames run back to back until it catches up.
            int ahead = (int)(frame * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) { Thread.Sleep(ahead); }
        }
    }

    /// <summary>Runs one command; a wait gives the time until which the next one waits.</summary>
    public static float? Command(string line)
    {
        // The line is split at the first space only, so "type hello world" gives the argument
        // "hello world". A line with no space gives an empty argument.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // Only a shown, interactable button with that object name is clicked; otherwise
                // the command does nothing.
                Button button = Find<Button>(b => b.gameObject.name == arg && b.interactable);
                if (button != null) { Engine.Run(button.onClick.Invoke); }
                break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(f => true);
                if (field != null) { Engine.Run(() => field.text = arg); }
                break;
            case "hover":
            case "unhover":
                Joker joker = Find<Joker>(j => j.name == arg);
                // An unhover, or a hover whose joker is not found, takes the else branch, and
                // there a missing joker makes the call do nothing.
                if (joker != null && words[0] == "hover") { joker.OnPointerEnter(); }
                else { joker?.OnPointerExit(); }
                break;
            case "wait":
                // A number that does not parse throws here, and Engine.Run around the input step
                // logs it.
                return Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
            case "look":
                Console.Write(Look());
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: click NAME, type TEXT, hover TITLE, unhover TITLE, wait SECONDS, look");
                break;
        }
        return null;
    }

    /// <summary>The first shown component of that kind that fits.</summary>
    public static T Find<T>(Func<T, bool> fits) where T : Component =>
        Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault(c => Engine.Shown(c.gameObject) && fits(c));

    /// <summary>The screen: the scene, Background's offsets, and each shown object, indented under its parent.</summary>
    public static string Look()
    {
        StringBuilder screen = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // The offsets line appears only when an object tagged Background exists and its transform
        // is a RectTransform.
        if (GameObject.FindGameObjectWithTag("Background")?.transform is RectTransform b)
        {
            screen.Append($"Background offsetMin ({b.offsetMin.x:0.##}, {b.offsetMin.y:0.##}) offsetMax ({b.offsetMax.x:0.##}, {b.offsetMax.y:0.##})\n");
        }
        foreach (GameObject root in Engine.Roots) { Look(root.transform, "", screen); }
        return screen.ToString();
    }

    /// <summary>
    /// Prints one line for each shown object, then its children two spaces deeper. A hidden object
    /// hides its whole subtree.
    /// </summary>
    private static void Look(Transform t, string indent, StringBuilder screen)
    {
        if (!Engine.Shown(t.gameObject)) { return; }
        screen.Append(indent + t.gameObject.name + " " + t.position);
        // Scale is printed from x only, and only when it differs from 1.
        if (t.localScale.x != 1) { screen.Append(" scale " + t.localScale.x); }
        // The text comes from a TextMeshProUGUI first, otherwise from an input field. "[disabled]"
        // marks a shown button that is not interactable.
        string text = t.GetComponent<TextMeshProUGUI>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
        if (text != null) { screen.Append(" \"" + text + "\""); }
        if (t.GetComponent<Button>() is Button button && !button.interactable) { screen.Append(" [disabled]"); }
        screen.Append('\n');
        foreach (Transform child in t) { Look(child, indent + "  ", screen); }
    }
}
