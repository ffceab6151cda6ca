/*
 * Runs the game as a text console. Run registers the code-built scenes, plays one and prints the
 * screen. It then passes each non-empty input line to Command, which resolves a target, acts
 * through Host and, for most commands, runs a frame before the screen is printed again. Print
 * lists each active object's visible state, the drawn GUI, playing audio, bus levels and the log
 * lines gathered since the last print, then empties that log list. Named gives Command and Print
 * the same names, so a Name#2 seen in the output is what a command accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host: loads a scene (Menu when none is given), then reads one command a line and prints the
/// screen after each: wait, click, hover, press, slide, set, call, show, quit. Objects and buttons that share a
/// name are told apart as Name#2, Name#3...
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Run(args.Length > 0 ? args[0] : "Menu", Console.In, Console.Out);
        return 0;
    }

    public static void Run(string scene, TextReader input, TextWriter output)
    {
        var logs = new List<string>();
        // Keeps the log type and only the first line of the message, so an error "Bad value\nat X"
        // is stored as "Error: Bad value".
        Application.logMessageReceived += (text, stack, type) => logs.Add(type + ": " + text.Split('\n')[0]);
        Scenes.Register();
        Host.Play(scene);
        Host.Frame();
        Print(output, logs);
        string line;
        // Reading stops at end of input, at a line that is "quit" after trimming, or once
        // Application.Quit has set Host.QuitRequested.
        while (!Host.QuitRequested && (line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            output.WriteLine("> " + line.Trim());
            string error = Command(line.Trim().Split(' '));
            // After an error nothing is printed, so collected log lines wait for the next
            // successful command.
            if (error != null) output.WriteLine(error);
            else Print(output, logs);
        }
    }

    static string Command(string[] w)
    {
        // A missing word reads as null; float.Parse and bool.Parse then throw
        // ArgumentNullException, which the first catch turns into a message.
        string Arg(int i) { return w.Length > i ? w[i] : null; }
        float Number(int i) { return float.Parse(Arg(i), CultureInfo.InvariantCulture); }
        try
        {
            GameObject target = null;
            // && binds tighter than ||, so only hover may come without a name and then passes a
            // null target to Host.Hover.
            if (w[0] == "click" || w[0] == "set" || w[0] == "call" || w[0] == "hover" && Arg(1) != null)
            {
                // Keys come from Named, so the second of two objects called Panel must be written
                // Panel#2, and a bare Panel matches neither.
                target = Named().FirstOrDefault(p => p.Key == Arg(1)).Value;
                if (target == null) return "No object named '" + Arg(1) + "'.";
            }
            switch (w[0])
            {
                case "wait": Host.Wait(Number(1)); return null;
                case "show": return null;
                case "click": Host.Click(target); break;
                case "hover": Host.Hover(target); break;
                case "press":
                    string label = string.Join(" ", w.Skip(1));
                    // "press Start Game#2" gives nth 2 and label "Start Game"; a trailing #1 is
                    // also stripped, while a non-numeric suffix stays in the label.
                    int nth = label.Contains('#') && int.TryParse(label.Substring(label.LastIndexOf('#') + 1), out var n) ? n : 1;
                    if (nth > 1 || label.EndsWith("#1")) label = label.Substring(0, label.LastIndexOf('#'));
                    // Buttons are matched by exact text among Host.Screen entries, and at least
                    // nth of them must be there.
                    if (Host.Screen.Count(d => d.kind == "Button" && d.text == label) < nth) return "No button '" + string.Join(" ", w.Skip(1)) + "' on the screen.";
                    Host.Press(label, nth);
                    break;
                case "slide":
                    // Sliders are chosen by zero-based position among the Host.Screen sliders; the
                    // number is truncated, so 1.7 means index 1.
                    if (Host.Screen.Count(d => d.kind == "Slider") <= (int)Number(1)) return "No slider " + Arg(1) + " on the screen.";
                    Host.Slide((int)Number(1), Number(2));
                    break;
                case "set":
                    // Slider wins over Toggle, and Toggle over Dropdown, when an object has
                    // several; a toggle reads true or false, a dropdown a truncated number.
                    var slider = target.GetComponent<Slider>();
                    var toggle = target.GetComponent<Toggle>();
                    var dropdown = target.GetComponent<Dropdown>();
                    if (slider != null) slider.value = Number(2);
                    else if (toggle != null) toggle.isOn = bool.Parse(Arg(2));
                    else if (dropdown != null) dropdown.value = (int)Number(2);
                    else return "'" + Arg(1) + "' is not a Slider, Toggle or Dropdown.";
                    break;
                case "call":
                    // Takes the first script whose public instance method of that name has no
                    // parameter without a fourth word, or one parameter with it; that word is
                    // passed as a string.
                    var found = target.GetComponents<MonoBehaviour>()
                        .Select(b => (b, m: b.GetType().GetMethod(Arg(2) ?? "", BindingFlags.Public | BindingFlags.Instance)))
                        .FirstOrDefault(x => x.m != null && x.m.GetParameters().Length == (Arg(3) == null ? 0 : 1));
                    if (found.m == null) return "No public method '" + Arg(2) + "' on '" + Arg(1) + "'.";
                    found.m.Invoke(found.b, Arg(3) == null ? null : new object[] { Arg(3) });
                    break;
                default: return "Unknown command '" + w[0] + "' (wait, click, hover, press, slide, set, call, show, quit).";
            }
            Host.Frame();
            return null;
        }
        catch (Exception e) when (e is FormatException || e is ArgumentNullException)
        {
            return "Can't read the numbers or values of that command.";
        }
        catch (TargetInvocationException e)
        {
            return "Error: " + e.InnerException.Message;
        }
    }

    /// <summary>The active objects by name; objects of the same name are told apart as Name#2, Name#3...</summary>
    static List<KeyValuePair<string, GameObject>> Named()
    {
        // Visits active objects in Host.Live order, so three objects named Panel become Panel#1,
        // Panel#2 and Panel#3, while a name used once stays bare.
        var seen = new Dictionary<string, int>();
        var all = Host.Live().Where(g => g.activeInHierarchy).ToList();
        return all.Select(g =>
        {
            int n = seen[g.name] = seen.TryGetValue(g.name, out var c) ? c + 1 : 1;
            bool twin = all.Count(o => o.name == g.name) > 1;
            return new KeyValuePair<string, GameObject>(twin ? g.name + "#" + n : g.name, g);
        }).ToList();
    }

    static void Print(TextWriter o, List<string> logs)
    {
        o.WriteLine("== " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "  t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s");
        foreach (var pair in Named())
        {
            var g = pair.Value;
            // Parts under a Person are skipped because the Person's own line lists them;
            // AudioParameters and its direct children are left out.
            if (g.GetComponentsInParentOf<Person>() || g.transform.parent?.gameObject.name == "AudioParameters" || g.name == "AudioParameters") continue;
            var shows = new List<string>();
            foreach (var c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t: shows.Add("text \"" + t.text + "\" " + t.color); break;
                    case Image i: shows.Add("image " + i.color); break;
                    case Animator a: if (a.state != "") shows.Add("animator \"" + a.state + "\""); break;
                    case Slider s: shows.Add("slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
                    case Toggle t: shows.Add("toggle " + (t.isOn ? "on" : "off")); break;
                    case Dropdown d: shows.Add("dropdown " + d.value); break;
                    case Person p:
                        // Lists the active direct children except the objects of the renderers mat
                        // and mat2, each with its SkinnedMeshRenderer material name in brackets
                        // when it has one.
                        var parts = Host.Live().Where(x => x.activeInHierarchy && x.transform.parent == g.transform && x != p.mat.gameObject && x != p.mat2.gameObject)
                            .Select(x => x.name + (x.GetComponent<SkinnedMeshRenderer>()?.material is Material m ? "(" + m.name + ")" : ""));
                        shows.Add("wears " + string.Join(", ", parts) + "; shader " + p.mat.materials[1].shader.name);
                        break;
                }
            }
            o.WriteLine("  " + pair.Key + (shows.Count > 0 ? ": " + string.Join("; ", shows) : ""));
        }
        if (Host.Screen.Count > 0) o.WriteLine("  gui: " + string.Join(" | ", Host.Screen));
        foreach (var s in Host.Live().SelectMany(g => g.GetComponents<AudioSource>()).Where(s => s.isPlaying))
            o.WriteLine(string.Format(CultureInfo.InvariantCulture, "  audio: {0} plays {1} vol {2:0.##} pitch {3:0.##} at {4:0.00}s{5}",
                s.gameObject.name, s.clip.name, s.volume, s.pitch, s.time, s.mute ? " (muted)" : ""));
        if (AudioManagement.AudioManager.Instance != null)
            o.WriteLine("  buses: " + string.Join(", ", AudioManagement.AudioManager.Instance.Busses.Select(b =>
                b.busName + " " + b.busVolume.ToString("0.##", CultureInfo.InvariantCulture) + (b.mute ? " muted" : ""))));
        foreach (var l in logs) o.WriteLine("  log " + l);
        logs.Clear();
    }

    static bool GetComponentsInParentOf<T>(this GameObject g) where T : Component
    {
        // Starts at the parent, so a Person's own object is still printed and only its descendants
        // are skipped.
        for (var t = g.transform.parent; t != null; t = t.parent) if (t.GetComponent<T>() != null) return true;
        return false;
    }
}
