// The host's part of the Unity engine: registers the scenes (Scenes.cs), runs the frame loop at
// 60 frames a second and turns typed commands into touches, button presses and trigger events.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Main reads stdin on a background thread into a blocking collection, so the frame loop never
    /// blocks waiting for input. Commands are taken only while real time has reached waitUntil,
    /// which lets "wait" hold back later commands while frames keep running. The loop ends on
    /// "quit" or once input has closed and any wait has elapsed.
    /// </summary>
    public static int Main(string[] args)
    {
        Scenes.Register();
        // The as cast leaves the account null when the file's top-level JSON value is not decoded
        // to a Hashtable.
        Prime31.FacebookAndroid.account = JSON.JsonDecode(File.ReadAllText(Scenes.ContentPath("FacebookAccount.txt"))) as Hashtable;
        // A non-numeric first argument makes int.Parse throw here, outside Run's handler and
        // before the loop starts.
        Host.LoadLevel(args.Length > 0 ? int.Parse(args[0]) : 0);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // Marking adding complete lets IsCompleted turn true once the queue is drained after
            // end of input.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        float waitUntil = 0;
        while (true)
        {
            string command;
            // For example, "wait 2" run at time 5 sets waitUntil to 7, so commands queued after it
            // stay in the collection until time 7 while Host.Run keeps advancing frames.
            while (Time.realtimeSinceStartup >= waitUntil && lines.TryTake(out command))
                if (!Run(command.Trim(), ref waitUntil)) return 0;
            if (lines.IsCompleted && Time.realtimeSinceStartup >= waitUntil)
            {
                Host.Quit();
                return 0;
            }
            // Each pass of the outer loop advances the host by one 1/60 s step, whether or not a
            // command ran.
            Host.Run(1 / 60f);
        }
    }

    /// <summary>
    /// Returns false only for "quit". Missing words (IndexOutOfRangeException), bad numbers
    /// (FormatException) and unknown object names (ArgumentException from Find) are printed, and
    /// the loop goes on.
    /// </summary>
    static bool Run(string command, ref float waitUntil)
    {
        var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // rest keeps everything after the first word, inner spaces included, so click, type and
        // show can take text with spaces.
        var rest = command.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "wait": waitUntil = Time.realtimeSinceStartup + Number(words[1]); break;
                case "send": Find(words[1]).SendMessage(words[2], words.Length > 3 ? Value(words[3]) : null); break;
                case "enter": Host.TriggerEnter(Find(words[1]), Find(words[2])); break;
                case "exit": Host.TriggerExit(Find(words[1]), Find(words[2])); break;
                case "touch":
                    // Any second word other than "down", "up" included, releases both buttons.
                    Host.SetButton("mouse0", words[1] == "down");
                    Host.SetButton("Jump", words[1] == "down");
                    break;
                case "tilt":
                    Host.SetAcceleration(new Vector3(0, Number(words[1]), 0));
                    // The axis is the negated tilt, so "tilt 0.5" sets acceleration (0, 0.5, 0)
                    // and Horizontal to -0.5.
                    Host.SetAxis("Horizontal", -Number(words[1]));
                    break;
                case "click": Host.Click(rest); break;
                case "type": Host.Type(rest); break;
                case "show": Console.WriteLine(rest.Length == 0 ? Show() : Show(Find(rest))); break;
                case "quit": Host.Quit(); return false;
                default: Console.WriteLine("Commands: wait S, send OBJECT MESSAGE [VALUE], enter|exit OBJECT OTHER, touch down|up, tilt Y, click TEXT, type TEXT, show [OBJECT], quit"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("Cannot run '" + command + "': " + e.Message);
        }
        return true;
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Tries float, then bool, then an object name, and otherwise returns the text itself: "3"
    /// gives 3f, "true" gives true, and a found object's name gives its transform.
    /// </summary>
    static object Value(string text)
    {
        float f;
        bool b;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        if (bool.TryParse(text, out b)) return b;
        var go = Host.Find(text);
        return go != null ? (object)go.transform : text;
    }

    static GameObject Find(string name)
    {
        var go = Host.Find(name);
        if (go == null) throw new ArgumentException("no object named " + name);
        return go;
    }

    /// <summary>The database screen's controls, or the active objects and every label's text.</summary>
    public static string Show()
    {
        // While the host holds GUI entries, only they are shown, not the scene objects.
        if (Host.gui.Count > 0) return string.Join("\n", Host.gui);
        var active = Host.All.Where(g => g.activeInHierarchy).ToList();
        return "Active: " + string.Join(", ", active.Select(g => g.name)) + "\n" +
            string.Join("\n", active.SelectMany(g => g.GetComponents<UILabel>()).Select(l => "Label " + l.name + ": " + l.text));
    }

    /// <summary>An object's transform, active state and its components' public fields.</summary>
    public static string Show(GameObject go)
    {
        var t = go.transform;
        var text = go.name + (go.activeInHierarchy ? " (active)" : " (inactive)") + " position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale;
        // Transform is skipped because its values are already on the first line.
        foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var type = c.GetType();
            var members = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Describe(f.GetValue(c)))
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && (p.Name == "enabled" || p.DeclaringType.Assembly != typeof(Object).Assembly))
                    .Select(p => p.Name + "=" + Describe(p.GetValue(c, null))));
            text += "\n  " + type.Name + ": " + string.Join(", ", members);
        }
        return text;
    }

    static string Describe(object value)
    {
        // The Object's bool conversion decides, so any object it reports as false prints "null"
        // instead of a name.
        if (value is Object) return (Object)value ? ((Object)value).name : "null";
        // Strings are enumerable but are printed as text rather than as a list of characters.
        if (value is string || !(value is IEnumerable)) return value == null ? "null" : value.ToString();
        // Each element goes through Describe again, so nested collections print as nested
        // brackets.
        return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
    }
}
