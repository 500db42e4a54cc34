// The host's loop: runs frames with a real Time.deltaTime and carries out typed lines between them
// (terminal commands, and the lines that stand for a user's clicks, typing, keys, drags and
// dialogs). Debug.Log, notifications and modal windows print to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public class Host
{
    public SceneBuilder Scene { get; private set; }
    public float FrameSeconds = 1f / 60f;
    public bool Quit;
    public TextWriter Out = Console.Out;
    DateTime last = DateTime.UtcNow;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public void Start()
    {
        EngineLoop.QuitRequested += () => Quit = true;
        UnityEngine.SceneManagement.SceneManager.SceneReloadRequested += _ => Rebuild();
        Scene = new SceneBuilder();
        Scene.Build();
        Frames(1);
    }

    void Rebuild()
    {
        EngineLoop.UnloadScene();
        Scene = new SceneBuilder();
        Scene.Build();
    }

    /// <summary>Reads lines until the input ends or the program quits; frames run in between.</summary>
    public void Run(TextReader input)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true };
        reader.Start();
        while (!Quit)
        {
            if (lines.TryTake(out string line)) Execute(line);
            else if (lines.IsCompleted) break;
            else Frames(1);
        }
        EngineLoop.ApplicationQuit();
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n && !Quit; i++)
        {
            double wait = FrameSeconds - (DateTime.UtcNow - last).TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            DateTime now = DateTime.UtcNow;
            EngineLoop.Frame((float)(now - last).TotalSeconds);
            last = now;
            Input.EndFrame();
        }
    }

    /// <summary>One typed line: a terminal command of the project, or a host line (see README).</summary>
    public void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        try
        {
            switch (w[0])
            {
                case "quit": Quit = true; return;
                case "frames": Frames(int.Parse(w[1], Inv)); return;
                case "wait":
                    DateTime end = DateTime.UtcNow.AddSeconds(double.Parse(w[1], Inv));
                    while (DateTime.UtcNow < end && !Quit) Frames(1);
                    return;
                case "click": Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); Frames(1); return;
                // press B Type.Method [arg]: a click with mouse button B held while the handler runs (e.g. a right-click, B=1).
                case "press": Input.SetMouseButton(int.Parse(w[1], Inv), true); try { Click(w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); } finally { Input.SetMouseButton(int.Parse(w[1], Inv), false); } Frames(1); return;
                case "set": SetValue(w[1], line.Substring(line.IndexOf(w[1], StringComparison.Ordinal) + w[1].Length).Trim()); Frames(1); return;
                case "show": Out.WriteLine(w[1] + " = " + Show(w[1])); return;
                case "key": Key(w[1], w.Length > 2 ? int.Parse(w[2], Inv) : 1); return;
                // point x y: the mouse moved there with no button held (hover).
                case "point": Input.SetMousePosition(new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv))); Frames(1); return;
                case "drag": Drag(w); return;
                case "choose": HostDialogs.Choose(Paths(rest)); return;
                case "drop": HostDialogs.Drop(Paths(rest)); Frames(1); return;
                case "select": RTEditor.EditorObjectSelection.Instance.Select(w.Skip(1).Select(p => GameObject.Find(p) ?? throw new ArgumentException("no object " + p)).ToArray()); Frames(1); return;
                case "gizmo": RTEditor.EditorGizmoSystem.Instance.TranslationGizmo.Drag(new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv), float.Parse(w[3], Inv)), 5); Frames(1); return;
            }
            if (!CommandTerminal.Terminal.RunCommand(line)) Out.WriteLine("unknown line: " + line);
            else Frames(1);
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            Out.WriteLine("error: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e));
        }
    }

    static string[] Paths(string rest) => rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();

    (object target, MemberInfo member) Resolve(string path)
    {
        string[] parts = path.Split('.');
        int i = parts.Length - 1;
        Component c = null;
        for (int k = parts.Length - 1; k >= 1 && c == null; k--) { c = Scene.Get(string.Join(".", parts.Take(k))); if (c != null) i = k; }
        if (c == null) throw new ArgumentException("no scene component for " + path);
        object target = c;
        MemberInfo m = null;
        for (int k = i; k < parts.Length; k++)
        {
            if (m != null) target = Get(target, m);
            // A list index (e.g. PointCloudFileList.0.PointCloudFileMarker): the entry is the next target.
            if (k + 1 < parts.Length && int.TryParse(parts[k], out int ix) && target is System.Collections.IList list) { target = list[ix]; m = null; continue; }
            m = Member(target.GetType(), parts[k]) ?? throw new ArgumentException("no member " + parts[k] + " on " + target.GetType().Name);
        }
        return (target, m);
    }

    static MemberInfo Member(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            MemberInfo m = (MemberInfo)t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                ?? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (m != null) return m;
        }
        return null;
    }

    static object Get(object target, MemberInfo m) => m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);

    static Type TypeOf(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;

    /// <summary>What a button's onClick wired in the scene does: calls Type.Method with the argument.</summary>
    public void Click(string path, string arg)
    {
        int dot = path.LastIndexOf('.');
        Component c = Scene.Get(path.Substring(0, dot)) ?? throw new ArgumentException("no scene component " + path.Substring(0, dot));
        string name = path.Substring(dot + 1);
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1))
            .OrderBy(x => arg != null && Member(c.GetType(), arg) != null && !typeof(Object).IsAssignableFrom(x.GetParameters()[0].ParameterType) ? 1 : 0)
            // An inspector-wired button cannot pass an enum, so an overload taking the name as a string comes first.
            .ThenBy(x => arg != null && x.GetParameters()[0].ParameterType.IsEnum ? 1 : 0)
            .FirstOrDefault(x => arg == null || Fits(arg, x.GetParameters()[0].ParameterType, c)) ?? throw new ArgumentException("no method " + path);
        object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType, c) };
        object r = m.Invoke(m.IsStatic ? null : c, args);
        if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
    }

    /// <summary>Whether the argument converts to that parameter type (picks among overloads, e.g. an enum or a string name).</summary>
    static bool Fits(string arg, Type t, Component owner)
    {
        try { Convert(arg, t, owner); return true; }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException) { return false; }
    }

    static object Convert(string arg, Type t, Component owner)
    {
        MemberInfo field = Member(owner.GetType(), arg);
        if (field != null && !t.IsPrimitive && t != typeof(string)) return Get(owner, field);
        if (t == typeof(string)) return arg;
        // 1/0/true/false only, so a number like 3 picks an int overload over a bool one.
        if (t == typeof(bool)) return arg == "1" || (arg != "0" && bool.Parse(arg));
        if (t.IsEnum) return Enum.Parse(t, arg, true);
        // A child of a field's object, by path (e.g. FunctionQuickOpen/Quick_Grid), found even while inactive.
        if (arg.Contains('/') && Member(owner.GetType(), arg.Split('/')[0]) is MemberInfo rf && Get(owner, rf) is Component rc && rc.transform.Find(arg.Substring(arg.IndexOf('/') + 1)) is Transform ct) return t == typeof(GameObject) ? ct.gameObject : ct.GetComponent(t);
        // An object reached through fields and list indices (e.g. PointCloudFileList.0.PointCloudFileButtonObject): a list entry's own button.
        if (arg.Contains('.') && !t.IsPrimitive && Member(owner.GetType(), arg.Split('.')[0]) != null) { object o = owner; foreach (string p in arg.Split('.')) o = int.TryParse(p, out int i) ? ((System.Collections.IList)o)[i] : Get(o, Member(o.GetType(), p)); return o; }
        // A button wired to pass a named object of the scene (e.g. a legend icon).
        if (typeof(Component).IsAssignableFrom(t)) return GameObject.Find(arg)?.GetComponent(t) ?? throw new ArgumentException("no scene object " + arg);
        // The pointer's event (enter, exit...) at the mouse position.
        if (t == typeof(UnityEngine.EventSystems.PointerEventData)) return new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = Input.mousePosition };
        // A colour picked, as RRGGBBAA.
        if (t == typeof(Color)) { uint c = uint.Parse(arg.TrimStart('#'), NumberStyles.HexNumber, Inv); return (Color)new Color32((byte)(c >> 24), (byte)(c >> 16), (byte)(c >> 8), (byte)c); }
        return System.Convert.ChangeType(arg, t, Inv);
    }

    /// <summary>A widget of the scene named without a dot (e.g. a slider wired to pass itself), found by its object's name.</summary>
    static IUserValue Named(string path) => path.Contains('.') ? null : GameObject.Find(path)?.GetComponents<IUserValue>().FirstOrDefault();

    /// <summary>A user typing into, dragging or switching a widget (or a plain field set).</summary>
    public void SetValue(string path, string value)
    {
        if (Named(path) is IUserValue named) { named.UserValue = value; return; }
        var (target, m) = Resolve(path);
        object current = Get(target, m);
        if (current is IUserValue widget) { widget.UserValue = value; return; }
        object v = TypeOf(m) == typeof(string) ? value : TypeOf(m).IsEnum ? Enum.Parse(TypeOf(m), value, true)
            : TypeOf(m) == typeof(bool) ? (object)(value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ChangeType(value, TypeOf(m), Inv);
        if (m is FieldInfo f) f.SetValue(target, v); else ((PropertyInfo)m).SetValue(target, v);
    }

    /// <summary>The widget's text or value, or the field's value.</summary>
    public string Show(string path)
    {
        if (Named(path) is IUserValue named) return named.UserValue;
        var (target, m) = Resolve(path);
        object v = Get(target, m);
        if (v is IUserValue widget) return widget.UserValue;
        if (v is System.Collections.IEnumerable list && !(v is string)) return string.Join(", ", list.Cast<object>().Select(x => System.Convert.ToString(x, Inv)));
        return System.Convert.ToString(v, Inv);
    }

    /// <summary>key K [frames], or K1+K2... pressed together (e.g. B+Alpha1: a digit with B held).</summary>
    public void Key(string key, int frames)
    {
        KeyCode[] ks = key.Split('+').Select(s => (KeyCode)Enum.Parse(typeof(KeyCode), s, true)).ToArray();
        foreach (KeyCode k in ks) Input.SetKey(k, true);
        Frames(Math.Max(1, frames));
        foreach (KeyCode k in ks) Input.SetKey(k, false);
        Frames(1);
    }

    /// <summary>drag x1 y1 x2 y2 [button] [KeyCode held...]: press at the first point, move, release at the second.</summary>
    public void Drag(string[] w)
    {
        Vector3 a = new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv)), b = new Vector3(float.Parse(w[3], Inv), float.Parse(w[4], Inv));
        int button = w.Length > 5 && int.TryParse(w[5], out int bt) ? bt : 0;
        KeyCode[] held = w.Skip(w.Length > 5 && int.TryParse(w[5], out _) ? 6 : 5).Select(s => (KeyCode)Enum.Parse(typeof(KeyCode), s, true)).ToArray();
        foreach (KeyCode k in held) Input.SetKey(k, true);
        Frames(1);
        Input.SetMousePosition(a);
        Frames(1);
        Input.SetMouseButton(button, true);
        Frames(1);
        for (int i = 1; i <= 5; i++) { Input.SetMousePosition(Vector3.Lerp(a, b, i / 5f)); Frames(1); }
        Input.SetMouseButton(button, false);
        Frames(1);
        foreach (KeyCode k in held) Input.SetKey(k, false);
        Frames(1);
    }
}
