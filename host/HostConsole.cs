// The console between frames: the user's hand on the screen (show, call, click, type, toggle, dropdown, key, pick, wait, frames, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HostConsole
{
    [DllImport("libc", EntryPoint = "setenv")]
    static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc", EntryPoint = "unsetenv")]
    static extern int unsetenv(string name);

    public bool Quit { get; private set; }

    /// <summary>Reads commands until quit, end of input or Application.Quit; prints each answer.</summary>
    public void Run(TextReader input, TextWriter output)
    {
        output.WriteLine("commands: show | call <object> <Component> <Method> [args] | click <path> | type <path> <text> | toggle <path> on|off | dropdown <path> <i> | key <Key>[+<Key>] | pick <file> | wait | frames <n> | quit");
        string line;
        output.Write("> ");
        output.Flush();
        while (!Quit && !EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            string answer = Execute(line);
            if (answer.Length > 0) output.WriteLine(answer);
            if (!Quit && !EngineHost.QuitRequested) output.Write("> ");
            output.Flush();
        }
    }

    /// <summary>Runs one command, then frames until idle; returns what the console prints.</summary>
    public string Execute(string line)
    {
        List<string> a = Split(line);
        if (a.Count == 0) return "";
        string answer;
        try
        {
            answer = Do(a[0], a, line);
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            answer = "error: " + e.GetType().Name + ": " + e.Message;
        }
        if (!Quit && a[0] != "wait") EngineHost.WaitIdle();
        string tips = TipsEcho.Take();
        return tips.Length == 0 ? answer : answer.Length == 0 ? tips : answer + "\n" + tips;
    }

    string Do(string cmd, List<string> a, string line)
    {
        switch (cmd)
        {
            case "show":
                return Show();
            case "call":
                Need(a, 4);
                return Call(Find(a[1]), a[2], a[3], a.Skip(4).ToArray());
            case "click":
                Need(a, 2);
                {
                    Button b = Get<Button>(a[1]);
                    if (!b.interactable) return "error: " + a[1] + " is not interactable";
                    b.onClick.Invoke();
                    return "ok";
                }
            case "type":
                Need(a, 2);
                {
                    InputField f = Get<InputField>(a[1]);
                    string text = Unquote(Rest(line, 2));
                    f.text = text;
                    f.onEndEdit.Invoke(text);
                    return "ok";
                }
            case "toggle":
                Need(a, 3);
                Get<Toggle>(a[1]).isOn = a[2] == "on" || a[2] == "true" || a[2] == "1";
                return "ok";
            case "dropdown":
                Need(a, 3);
                Get<Dropdown>(a[1]).value = int.Parse(a[2], CultureInfo.InvariantCulture);
                return "ok";
            case "key":
                Need(a, 2);
                EngineHost.PressKeys(a[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                return "ok";
            case "pick":
                {
                    string file = a.Count > 1 ? Path.GetFullPath(Unquote(Rest(line, 1))) : "";
                    Environment.SetEnvironmentVariable("PICKER_FILE", file.Length > 0 ? file : null);
                    // The C library keeps its own copy of the environment (the Comdlg32 stand-in reads it).
                    if (file.Length > 0) setenv("PICKER_FILE", file, 1); else unsetenv("PICKER_FILE");
                    return file.Length > 0 ? "picked " + file : "no file picked";
                }
            case "wait":
                EngineHost.WaitIdle();
                return "ok";
            case "frames":
                Need(a, 2);
                EngineHost.RunFrames(int.Parse(a[1], CultureInfo.InvariantCulture));
                return "ok";
            case "quit":
                Quit = true;
                return "bye";
            default:
                return "error: unknown command '" + cmd + "'";
        }
    }

    static void Need(List<string> a, int n)
    {
        if (a.Count < n) throw new ArgumentException("missing arguments for " + a[0]);
    }

    // ---- finding objects ----

    /// <summary>A '/'-joined path from a root, or a bare name, among active objects.</summary>
    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object '" + path + "'");
        return go;
    }

    static T Get<T>(string path) where T : Component
    {
        T c = Find(path).GetComponent<T>();
        if (c == null) throw new ArgumentException(path + " has no " + typeof(T).Name);
        return c;
    }

    // ---- call ----

    static string Call(GameObject go, string component, string method, string[] args)
    {
        Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == component || x.GetType().FullName == component);
        if (c == null) throw new ArgumentException(go.name + " has no component " + component);
        foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
            if (m.Name != method || m.GetParameters().Length != args.Length) continue;
            object[] values = Convert(m.GetParameters(), args);
            if (values == null) continue;
            object r = m.Invoke(c, values);
            return m.ReturnType == typeof(void) ? "ok" : "ok: " + Describe(r);
        }
        throw new ArgumentException(component + " has no public " + method + " taking " + args.Length + " argument(s) like those");
    }

    static object[] Convert(ParameterInfo[] ps, string[] args)
    {
        var values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType;
            string s = args[i];
            if (t == typeof(string)) values[i] = s;
            else if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) values[i] = n;
            else if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[i] = f;
            else if (t == typeof(bool) && bool.TryParse(s, out bool b)) values[i] = b;
            else if (t.IsEnum && Enum.TryParse(t, s, true, out object e)) values[i] = e;
            else return null;
        }
        return values;
    }

    static string Describe(object o)
    {
        if (o == null) return "null";
        if (o is UnityEngine.Object uo) return uo ? uo.name + " (" + o.GetType().Name + ")" : "null";
        return o.ToString();
    }

    // ---- show ----

    /// <summary>An indented tree of the active objects that hold UI components (or lead to some), with their values.</summary>
    static string Show()
    {
        var sb = new StringBuilder();
        foreach (GameObject root in EngineHost.SceneRoots())
            if (root.activeInHierarchy) ShowTree(root, 0, sb);
        return sb.ToString().TrimEnd('\n');
    }

    static bool ShowTree(GameObject go, int depth, StringBuilder sb)
    {
        string values = Values(go);
        var children = new StringBuilder();
        foreach (Transform t in go.transform)
            if (t.gameObject.activeInHierarchy) ShowTree(t.gameObject, depth + 1, children);
        if (values.Length == 0 && children.Length == 0) return false;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        if (values.Length > 0) sb.Append(':').Append(values);
        sb.Append('\n').Append(children);
        return true;
    }

    static string Values(GameObject go)
    {
        var sb = new StringBuilder();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Behaviour be && !be.enabled) continue;
            switch (c)
            {
                case Text t: sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"'); break;
                case InputField f: sb.Append(" [input \"").Append(f.text).Append("\"]"); break;
                case Toggle tg: sb.Append(tg.isOn ? " [x]" : " [ ]"); break;
                case Dropdown d: sb.Append(" [dropdown ").Append(d.value).Append(d.value < d.options.Count ? " " + d.options[d.value].text : "").Append(']'); break;
                case Slider s: sb.Append(" [slider ").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append(']'); break;
                case Button b: sb.Append(" [button").Append(Wired(go)).Append(b.interactable ? "" : " disabled").Append(']'); break;
                case RawImage r: sb.Append(" (raw ").Append(r.texture != null ? r.texture.name : "none").Append(')'); break;
                case Image i: sb.Append(" (image").Append(i.sprite != null ? " " + i.sprite.name : "").Append(')'); break;
            }
        }
        return sb.ToString();
    }

    static string Wired(GameObject go)
    {
        var calls = go.GetComponents<PersistentCall>().Where(p => p.target).Select(p => p.Describe()).ToArray();
        return calls.Length == 0 ? "" : " -> " + string.Join(", ", calls);
    }

    // ---- parsing ----

    /// <summary>Whitespace-separated words; "double quoted" words may hold spaces.</summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var cur = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char ch in line)
        {
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (any) words.Add(cur.ToString());
                cur.Clear();
                any = false;
            }
            else { cur.Append(ch); any = true; }
        }
        if (any) words.Add(cur.ToString());
        return words;
    }

    /// <summary>The line after its first n words, as typed.</summary>
    static string Rest(string line, int n)
    {
        int i = 0;
        for (int w = 0; w < n; w++)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
            bool quoted = false;
            while (i < line.Length && (quoted || !char.IsWhiteSpace(line[i]))) { if (line[i] == '"') quoted = !quoted; i++; }
        }
        return line.Substring(Math.Min(i, line.Length)).Trim();
    }

    static string Unquote(string s)
    {
        return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    }
}
