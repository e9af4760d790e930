// Stand-in for the Unity engine's screen and input: a console that reads one command a line and prints what the screen shows.
// EngineConsole is the stand-in's own hook (not a Unity type).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>What a component shows on the console's screen (its text, sprite, value…).</summary>
    internal interface IConsoleDescribed
    {
        /// <summary>
        /// Turns console lines into engine actions and prints the screen as text. Execute splits a
        /// line into tokens and runs frames, seconds, key presses or object actions found by slash
        /// path. Show calls OnGUI on every enabled script while GUI records its label, box and
        /// button text. It then writes each active object, indented, with what its enabled
        /// components describe, followed by those GUI lines.
        /// </summary>
        string Describe();
    }

    public static partial class EngineConsole
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static partial void ClickObject(GameObject go);
        static partial void TypeInto(GameObject go, string text);
        static partial void DragObject(GameObject go, Vector2 delta, float seconds);

        /// <summary>Reads commands until the input ends, "quit" or Application.Quit.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!Execute(line)) break;
            }
        }

        /// <summary>Runs one command, echoing it; returns false once the program should end.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            Console.Out.WriteLine("> " + line);
            List<string> args = Tokenize(line);
            string cmd = args[0].ToLowerInvariant();
            try
            {
                switch (cmd)
                {
                    case "frames": Engine.RunFrames(int.Parse(args[1], Inv)); break;
                    case "wait": Engine.RunSeconds(float.Parse(args[1], Inv)); break;
                    case "click": WithObject(args, 1, go => ClickObject(go)); break;
                    case "type": WithObject(args, 1, go => TypeInto(go, string.Join(" ", args.Skip(2)))); break;
                    case "key": Key(args); break;
                    case "drag":
                        WithObject(args, 1, go => DragObject(go, new Vector2(float.Parse(args[2], Inv), float.Parse(args[3], Inv)),
                            args.Count > 4 ? float.Parse(args[4], Inv) : 0.25f));
                        break;
                    case "show": Console.Out.Write(Show(args.Count > 1 ? args[1] : null)); break;
                    case "find":
                        foreach (GameObject g in Engine.AllGameObjects(true).Where(g => g.name == args[1]))
                            Console.Out.WriteLine(PathOf(g) + (g.activeInHierarchy ? "" : " (inactive)"));
                        break;
                    case "log": Debug.unityLogger.logEnabled = args.Count < 2 || args[1] != "off"; break;
                    case "quit": Application.Quit(); return false;
                    default: Console.Out.WriteLine("unknown command: " + cmd); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException)
            {
                Console.Out.WriteLine("bad arguments: " + line);
            }
            return !Application.QuitRequested;
        }

        /// <summary>The click command on an object itself (for objects that share a path).</summary>
        public static void Click(GameObject go) => ClickObject(go);

        static void Key(List<string> args)
        {
            if (!Enum.TryParse(args[1], true, out KeyCode key)) { Console.Out.WriteLine("unknown key: " + args[1]); return; }
            float seconds = args.Count > 2 ? float.Parse(args[2], Inv) : Engine.FrameTime;
            Input.Press(key);
            Engine.RunSeconds(seconds);
            Input.Release(key);
            Engine.Frame();
        }

        static void WithObject(List<string> args, int index, Action<GameObject> act)
        {
            GameObject go = FindPath(args[index]);
            if (go == null) { Console.Out.WriteLine("not found: " + args[index]); return; }
            if (!go.activeInHierarchy) { Console.Out.WriteLine("not active: " + args[index]); return; }
            act(go);
        }

        static List<string> Tokenize(string line)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quoted) { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; continue; }
                sb.Append(c); any = true;
            }
            if (any) list.Add(sb.ToString());
            return list;
        }

        /// <summary>The object at a path of names from a root down (the first match wins), active or not.</summary>
        public static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots())
            {
                GameObject found = Match(root, parts, 0);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject Match(GameObject go, string[] parts, int i)
        {
            if (go.name != parts[i]) return null;
            if (i == parts.Length - 1) return go;
            foreach (Transform c in go.transform.children.ToArray())
            {
                GameObject found = Match(c.gameObject, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        /// <summary>The screen as text: each active object, indented, with what its components show, then the OnGUI labels.</summary>
        public static string Show(string path = null)
        {
            GUI.BeginCapture();
            Engine.SendToAllEnabled("OnGUI");
            List<string> labels = GUI.EndCapture();
            var sb = new StringBuilder();
            IEnumerable<GameObject> tops;
            if (path == null) tops = Engine.Roots().Where(r => r.activeInHierarchy);
            else
            {
                GameObject go = FindPath(path);
                if (go == null) return "not found: " + path + "\n";
                tops = go.activeInHierarchy ? new[] { go } : new GameObject[0];
            }
            foreach (GameObject top in tops) Describe(top, 0, sb);
            foreach (string l in labels) sb.Append("GUI: ").Append(l).Append('\n');
            return sb.ToString();
        }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is IConsoleDescribed d)) continue;
                if (c is Behaviour b && !b.enabled) continue;
                string s = d.Describe();
                if (!string.IsNullOrEmpty(s)) sb.Append(' ').Append(s);
            }
            sb.Append('\n');
            foreach (Transform t in go.transform.children.ToArray()) Describe(t.gameObject, depth + 1, sb);
        }
    }

    public static partial class Engine
    {
        /// <summary>Sends a message to every enabled script on an active object (OnGUI, OnApplicationFocus…).</summary>
        public static void SendToAllEnabled(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, name, args);
        }
    }

    public static class GUI
    {
        static List<string> captured;
        internal static void BeginCapture() { captured = new List<string>(); }
        internal static List<string> EndCapture() { var l = captured; captured = null; return l; }
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        /// <summary>
        /// Draws nothing: the text is kept only between BeginCapture and EndCapture and is dropped
        /// otherwise, unlike Unity, which draws the label on screen.
        /// </summary>
        public static void Label(Rect position, string text) { captured?.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { captured?.Add(text); }
        public static void Box(Rect position, string text) { captured?.Add(text); }
        /// <summary>
        /// Only records the text in brackets and always returns false, unlike Unity, where
        /// GUI.Button returns true on the frame it is clicked, so code behind an OnGUI button never
        /// runs here.
        /// </summary>
        public static bool Button(Rect position, string text) { captured?.Add("[" + text + "]"); return false; }
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        /// <summary>
        /// Copies only fontSize, unlike Unity, whose copy constructor takes over all of the other
        /// style's settings.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other?.fontSize ?? 0; }
    }
}
