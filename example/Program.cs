using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the menu, runs frames when told and passes typed commands to the
/// scripts' public methods, as the engine's buttons, sliders and fields do.
/// </summary>
public static class Program
{
    /// <summary>
    /// Scenes and resources are registered once per process, so later calls to Boot only reset the
    /// engine and reload the menu.
    /// </summary>
    static bool registered;

    public static void Main()
    {
        // UTF-8 without a byte-order mark, so piped output starts with no extra bytes and the
        // Chinese labels and team names pass through intact.
        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line));
        // Ends the process even if other threads, such as a socket's receive thread, are still
        // running.
        Environment.Exit(0);
    }

    /// <summary>Starts afresh in scene 0, the menu, with no prefs and no frame run yet.</summary>
    public static void Boot()
    {
        if (!registered) { Scenes.Register(); registered = true; }
        Engine.Reset();
        Application.LoadLevel(0);
        Engine.LoadPendingScenes();
    }

    /// <summary>Runs one command line and gives back what it prints.</summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so repeated spaces never make empty words; an all-blank line
        // gives no words and prints nothing.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var output = new StringBuilder();
        if (w.Length == 0) return string.Empty;
        try
        {
            switch (w[0])
            {
                case "tick":
                    // "tick" alone runs one frame; "tick 0" or a negative count runs none.
                    for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--) Engine.RunFrame();
                    break;
                case "keys":
                    Engine.HeldKeys.Clear();
                    // Replaces the held set rather than adding to it, so "keys" alone releases
                    // every key; names are lowercased.
                    Engine.HeldKeys.UnionWith(w.Skip(1).Select(k => k.ToLowerInvariant()));
                    break;
                case "show":
                    // Only enabled Text components on objects active in the hierarchy; newlines
                    // are escaped so each label stays on one output line.
                    foreach (Text t in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>()).Where(t => t.enabled))
                        output.AppendLine(t.name + ": " + t.text.Replace("\n", "\\n"));
                    break;
                case "prefs":
                    foreach (var pref in PlayerPrefs.Values) output.AppendLine(pref.Key + "=" + pref.Value);
                    break;
                case "set":
                case "get":
                    // Form is "set|get Object Type.member [value]"; the type "GameObject" means
                    // the object itself. A field is preferred over a property of the same name.
                    object target = Component(Find(w[1]), w[2].Split('.')[0]);
                    string member = w[2].Split('.')[1];
                    FieldInfo f = target.GetType().GetField(member);
                    PropertyInfo p = target.GetType().GetProperty(member);
                    Type type = f != null ? f.FieldType : p.PropertyType;
                    if (w[0] == "get")
                        output.AppendLine(Show(f != null ? f.GetValue(target) : p.GetValue(target, null)));
                    else if (f != null) f.SetValue(target, Parse(string.Join(" ", w.Skip(3)), type));
                    else p.SetValue(target, Parse(string.Join(" ", w.Skip(3)), type), null);
                    break;
                default:
                    // Any other first word is an object name, followed by a method and at most one
                    // argument, as a button sends.
                    Call(Find(w[0]), w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a method's own exception in TargetInvocationException, so the inner
            // one is reported; anything already printed is still returned.
            Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e);
        }
        return output.ToString();
    }

    static GameObject Find(string name)
    {
        // When names repeat, an active object wins; OrderBy is stable, so ties keep Engine.Objects
        // order.
        return Engine.Objects.Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault()
            ?? throw new ArgumentException("no object named " + name);
    }

    static object Component(GameObject g, string typeName)
    {
        if (typeName == "GameObject") return g;
        // Matches the short name of the component's type or any base type, so a base class name
        // finds the first derived component.
        return g.GetComponents<Component>().FirstOrDefault(c => Types(c.GetType()).Any(t => t.Name == typeName))
            ?? throw new ArgumentException(g.name + " has no " + typeName);
    }
    static System.Collections.Generic.IEnumerable<Type> Types(Type t)
    {
        for (; t != null; t = t.BaseType) yield return t;
    }

    // As a button does: the public method of a behaviour on the object, or of the object itself
    // (SetActive), with its one argument.
    static void Call(GameObject g, string method, string argument)
    {
        // Behaviours are tried in component order and the GameObject last; the first public method
        // with that name and 0 or 1 parameters is used.
        foreach (object m in g.GetComponents<MonoBehaviour>().Cast<object>().Concat(new[] { g }))
        {
            MethodInfo info = m.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
            if (info == null) continue;
            info.Invoke(m, argument == null ? new object[0] : new[] { Parse(argument, info.GetParameters()[0].ParameterType) });
            return;
        }
        throw new ArgumentException(g.name + " has no method " + method);
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(GameObject)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Component(Find(text), type.Name);
        // Vectors are written "x,y" or "x,y,z" in invariant culture, e.g. "1.5,0,-2".
        float[] n = type == typeof(Vector2) || type == typeof(Vector3)
            ? text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray() : null;
        if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
        if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Show(object value)
    {
        // A pattern match tests only the type, so a destroyed object still lands here; Unity's
        // overloaded == then makes it compare equal to null.
        if (value is UnityEngine.Object o) return o == null ? "null" : o.name;
        // Strings are IEnumerable of chars, so they are excluded to keep them whole.
        if (value is IEnumerable list && !(value is string)) return string.Join(",", list.Cast<object>().Select(Show));
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
