// The host's part: registers the scenes, loads the first one, and runs the frame loop from
// commands typed on standard input (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The scene to open comes from the first command-line argument, or "MainMenu" when none is
    /// given. One Host.Step runs after loading and before any input is read. The loop stops at the
    /// end of input, once Host.QuitRequested is set, or when Commands.Run returns false for "quit".
    /// </summary>
    public static void Main(string[] args)
    {
        // Interpolated output such as the Time.time value in ShowScene, and int.TryParse in Int,
        // use the current culture. With the invariant culture the decimal separator is always '.',
        // whatever the machine's settings are.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Registration runs first so that each scene name given to Host.Load has already been
        // passed to Host.RegisterScene.
        Scenes.Register();
        Host.Load(args.Length > 0 ? args[0] : "MainMenu");
        Host.Step();
        string line;
        // QuitRequested is tested before ReadLine, so once a quit is requested no further input
        // line is consumed.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            if (!Commands.Run(line)) break;
    }
}

public static class Commands
{
    /// <summary>
    /// Instance members of any visibility. Send adds DeclaredOnly to this so that it can search one
    /// type of the hierarchy at a time.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Runs one command line; false when it asks to quit.</summary>
    public static bool Run(string line)
    {
        var w = Split(line);
        // A blank line or a first word beginning with '#' counts as a comment line and is skipped.
        // Running continues.
        if (w.Count == 0 || w[0].StartsWith("#")) return true;
        // Missing words, bad numbers, unknown keys or objects, failed argument parses and unknown
        // enum names all throw ArgumentException. The message is printed and the command loop
        // continues.
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                case "wait": Host.Run(Int(w, 1)); break;
                case "key": Key(w, 1, true); break;
                // Each repetition calls Key with press=false, and Key ends with a Host.Step, so
                // COUNT is a number of frames. A count of zero or less does nothing, and the loop
                // stops early on a quit request.
                case "hold": for (int i = Int(w, 2); i > 0 && !Host.QuitRequested; i--) Key(w, 1, false); break;
                case "axis":
                    // The axis value is set again before every one of the COUNT steps.
                    for (int i = Int(w, 3); i > 0 && !Host.QuitRequested; i--) { Host.Axis(w[1], Float(w, 2)); Host.Step(); }
                    break;
                case "scroll": Host.Scroll(Float(w, 1)); Host.Step(); break;
                case "click":
                    var button = Find(w, 1).GetComponent<Button>();
                    if (button == null) { Console.WriteLine($"no button on {w[1]}"); break; }
                    // The onClick listeners are invoked directly, without any pointer event going
                    // through the EventSystem.
                    button.onClick.Invoke();
                    Host.Step();
                    break;
                case "hover":
                    var trigger = Find(w, 1).GetComponent<EventTrigger>();
                    // An object with no EventTrigger is not an error. The frame still steps.
                    if (trigger != null) trigger.OnPointerEnter(new PointerEventData(EventSystem.current));
                    Host.Step();
                    break;
                // Only one argument word (index 3) is passed on. Any further words are ignored.
                case "send": Send(Find(w, 1), Word(w, 2), w.Count > 3 ? w[3] : null); break;
                case "place":
                    var t = Find(w, 1).transform;
                    t.position = new Vector3(Float(w, 2), Float(w, 3), Float(w, 4));
                    // The optional fifth number is a yaw around Y only. Without it, the existing
                    // rotation is kept.
                    if (w.Count > 5) t.rotation = Quaternion.Euler(0, Float(w, 5), 0);
                    break;
                case "show":
                    if (w.Count > 1) ShowObject(Find(w, 1)); else ShowScene();
                    break;
                case "scene": SceneManager.LoadScene(Word(w, 1)); Host.Step(); break;
                default: Console.WriteLine($"unknown command: {line.Trim()}"); break;
            }
        }
        catch (ArgumentException e) { Console.WriteLine(e.Message); }
        // This also returns true for lines that failed or were unknown. Only "quit" stops the
        // loop.
        return true;
    }

    /// <summary>
    /// Words are split on spaces, and runs of spaces collapse. Double quotes group text and are
    /// removed, and they may open or close mid-word. For example, send Obj Say "hello world" gives
    /// [send, Obj, Say, hello world], and a"b c"d gives one word "ab cd". Because `any` is set by a
    /// quote, "" gives one empty word. An unclosed quote runs to the end of the line.
    /// </summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false, any = false;
        foreach (var c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
            else { sb.Append(c); any = true; }
        }
        if (any) words.Add(sb.ToString());
        return words;
    }

    /// <summary>
    /// Every word accessor goes through this. A missing word yields a usage message that names the
    /// command.
    /// </summary>
    static string Word(List<string> w, int i) => i < w.Count ? w[i] : throw new ArgumentException($"usage: {w[0]} needs more words");
    static int Int(List<string> w, int i) => int.TryParse(Word(w, i), out var v) ? v : throw new ArgumentException($"not a whole number: {w[i]}");
    static float Float(List<string> w, int i) =>
        float.TryParse(Word(w, i), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new ArgumentException($"not a number: {w[i]}");

    /// <summary>
    /// GameObject.Find returns only active objects, so inactive ones (such as hidden menus) count
    /// as "no object".
    /// </summary>
    static GameObject Find(List<string> w, int i) => GameObject.Find(Word(w, i)) ?? throw new ArgumentException($"no object: {w[i]}");

    /// <summary>KEY may join keys with '+' (LeftShift+W): they go down together.</summary>
    static void Key(List<string> w, int i, bool press)
    {
        // All key names are checked before any key goes down. For example, LeftShift+Foo presses
        // nothing and reports Foo.
        var keys = Word(w, i).Split('+');
        foreach (var key in keys)
            if (!Input.IsKeyName(key)) throw new ArgumentException($"unknown key: {key}");
        foreach (var key in keys)
            if (press) Host.Press(key); else Host.Hold(key);
        // A single step after all the keys, so joined keys land in the same frame.
        Host.Step();
    }

    /// <summary>Calls METHOD on each component that has it, or on the GameObject itself.</summary>
    static void Send(GameObject go, string method, string arg)
    {
        int argc = arg == null ? 0 : 1;
        bool found = false;
        // Every component is searched, then the GameObject itself. Each target with a matching
        // method is invoked, so one command can call several methods.
        foreach (var target in go.GetComponents<Component>().Cast<object>().Append(go))
        {
            MethodInfo m = null;
            // The search climbs from the concrete type to its bases. The first type that declares
            // a match wins, so a derived type's method hides a base one with the same name.
            for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Any | BindingFlags.DeclaredOnly).Where(x => x.Name == method && x.GetParameters().Length >= argc && x.GetParameters().Skip(argc).All(p => p.IsOptional))
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) continue;
            found = true;
            // Only the first parameter is parsed from the text. Optional ones receive their
            // declared defaults.
            var args = m.GetParameters().Select((p, i) => i < argc ? Parse(arg, p.ParameterType) : p.DefaultValue).ToArray();
            try
            {
                var result = m.Invoke(target, args);
                if (m.ReturnType != typeof(void)) Console.WriteLine(Describe(result));
            }
            catch (TargetInvocationException e) { Console.WriteLine($"Exception: {e.InnerException.GetType().Name}: {e.InnerException.Message}"); }
        }
        if (!found) Console.WriteLine($"no method {method} on {go.name}");
    }

    /// <summary>
    /// Enum names match without regard to case. Other types go through Convert.ChangeType, so only
    /// IConvertible targets such as primitives and string can be parsed. Anything else becomes an
    /// ArgumentException.
    /// </summary>
    static object Parse(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text, true);
        try { return Convert.ChangeType(text, type, CultureInfo.InvariantCulture); }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException) { throw new ArgumentException($"not a {type.Name}: {text}"); }
    }

    /// <summary>
    /// Case order matters. A destroyed Unity object tests false and prints "null" before the name
    /// cases. A texture is matched before a general Object so that its size shows, and an unnamed
    /// texture falls back to its type name. Values of other types outside UnityEngine are written
    /// as JSON that includes fields.
    /// </summary>
    static string Describe(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o when !o => "null",
        Texture tex => $"{(tex.name == "" ? tex.GetType().Name : tex.name)} ({tex.width}x{tex.height})",
        UnityEngine.Object o => o.name,
        string s => s,
        _ when value.GetType().IsPrimitive || value.GetType().IsEnum || value.GetType().Namespace == "UnityEngine" => Format(value),
        _ => JsonSerializer.Serialize(value, value.GetType(), new JsonSerializerOptions { IncludeFields = true })
    };

    /// <summary>
    /// Floats get at most three decimals, with trailing zeros dropped: 1.23456 gives "1.235" and
    /// 2.0 gives "2".
    /// </summary>
    static string Format(object v) => v is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : v.ToString();

    static void ShowScene()
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}  frame {Time.frameCount}  time {Time.time:0.00}  timeScale {Time.timeScale}  cursor {Cursor.lockState}{(Cursor.visible ? " visible" : " hidden")}");
        foreach (var go in Host.RootObjects()) ShowTree(go.transform, 0);
    }

    static void ShowTree(Transform t, int depth)
    {
        // An inactive object hides its whole subtree, even children that are active themselves.
        if (!t.gameObject.activeSelf) return;
        // Transform is left out because every object has one.
        var names = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
        Console.WriteLine($"{new string(' ', depth * 2)}{t.name} [{string.Join(", ", names)}]");
        for (int i = 0; i < t.childCount; i++) ShowTree(t.GetChild(i), depth + 1);
    }

    // Shown elsewhere, derived, or (materials) making copies when read.
    static readonly HashSet<string> Hidden = new HashSet<string>
        { "material", "materials", "gameObject", "transform", "name", "tag", "root", "forward", "right", "up", "lossyScale", "eulerAngles", "isActiveAndEnabled" };

    /// <summary>
    /// Public instance fields are listed first, then readable non-indexed properties not in Hidden.
    /// A getter that throws is skipped silently, and a value Simple cannot render is omitted.
    /// </summary>
    static void ShowObject(GameObject go)
    {
        Console.WriteLine($"{go.name}  active {go.activeSelf}  tag {go.tag}  layer {go.layer} {LayerMask.LayerToName(go.layer)}");
        foreach (var c in go.GetComponents<Component>())
        {
            Console.WriteLine($"  {c.GetType().Name}");
            var members = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => (f.Name, get: (Func<object>)(() => f.GetValue(c))))
                .Concat(c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && !Hidden.Contains(p.Name))
                    .Select(p => (p.Name, get: (Func<object>)(() => p.GetValue(c)))));
            foreach (var (name, get) in members)
            {
                object v;
                try { v = get(); } catch { continue; }
                var text = Simple(v);
                if (text != null) Console.WriteLine($"    {name} = {text}");
            }
        }
    }

    /// <summary>
    /// The null reference (value not shown) is distinct from the string "null" (value is null).
    /// String is matched before IEnumerable, or it would print as a list of characters. A
    /// collection is dropped whole if any element cannot be rendered.
    /// </summary>
    static string Simple(object v)
    {
        switch (v)
        {
            case null: return "null";
            case string s: return s;
            case Quaternion q: return q.eulerAngles.ToString();
            case Material m:
                return $"{m.name} (shader {m.shader?.name}, color {m.color}, texture {(m.mainTexture ? Describe(m.mainTexture) : "none")}" +
                       $"{(m.HasProperty("_EmissionColor") ? $", emission {m.GetColor("_EmissionColor")}" : "")})";
            case UnityEngine.Object o: return Describe(o);
            case IEnumerable e:
                var parts = e.Cast<object>().Select(Simple).ToList();
                return parts.Any(p => p == null) ? null : "[" + string.Join(", ", parts) + "]";
        }
        var type = v.GetType();
        // Vectors, colors and layer masks go through Format, which means their own ToString.
        if (type.IsPrimitive || type.IsEnum || v is Vector2 || v is Vector3 || v is Color || v is LayerMask) return Format(v);
        return null;
    }
}
