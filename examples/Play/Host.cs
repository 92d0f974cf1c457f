// The host's commands, one a line (see README): wait S, call Type.Method [arg], click Path [N],
// down X Y, move X Y, up, key Name, show, prefs, quit. After each command it runs frames and
// reports what changed: the scene, new log lines, and texts that appeared or changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    const float CommandSeconds = 0.1f;
    int logSeen;
    int loads;
    Dictionary<string, string> texts = new Dictionary<string, string>();
    public bool Ended => Player.QuitRequested;

    public string Start(string firstScene)
    {
        Player.Reset();
        Player.ScenesDir = Path.Combine(AppContext.BaseDirectory, "Scenes");
        Player.Start(firstScene);
        Player.Frame();
        return Report();
    }

    public void Stop() => PlayerPrefs.Save();

    public string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "wait": Player.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "call": Call(rest); Player.RunSeconds(CommandSeconds); break;
                case "click": Click(rest); Player.RunSeconds(CommandSeconds); break;
                case "down": Input.MoveMouse(Point(rest)); Input.PressMouse(0); Player.Frame(); break;
                case "move": Input.MoveMouse(Point(rest)); Player.Frame(); break;
                case "up": Input.ReleaseMouse(0); Player.Frame(); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                    Input.PressKey(key); Player.Frame(); Input.ReleaseKey(key); Player.RunSeconds(CommandSeconds);
                    break;
                case "show": return Show();
                case "prefs": return string.Concat(PlayerPrefs.All().Select(kv => $"{kv.Key} = {kv.Value}\n"));
                case "quit": Application.Quit(); break;
                default: return $"unknown command: {parts[0]}\n";
            }
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            return Report() + $"error: {(e is TargetInvocationException t ? t.InnerException : e).Message}\n";
        }
        return Report();
    }

    static Vector2 Point(string text)
    {
        var xy = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
    }

    /// <summary>What a Button bound in the Unity scene would call: the method on the active object of that type (or on the object at Path in "Path:Type").</summary>
    static void Call(string text)
    {
        var parts = text.Split(' ', 2);
        int dot = parts[0].LastIndexOf('.');
        string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
        // "Path:Type" names the object when several of that type are active.
        string path = typeName.Contains(':') ? typeName.Substring(0, typeName.IndexOf(':')) : null;
        typeName = typeName.Substring(typeName.IndexOf(':') + 1);
        string arg = parts.Length > 1 ? parts[1] : null;
        var type = SceneFile.FindType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
            ?? throw new Exception($"no type {typeName}");
        // A plain class (a plug-in's manager, e.g. SmartLocalization.LanguageManager) is reached through its static Instance.
        object target = !typeof(Component).IsAssignableFrom(type) ? type.GetProperty("Instance")?.GetValue(null)
            : (path != null ? GameObject.Find(path)?.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type)) as MonoBehaviour ?? throw new Exception($"no active {typeName}");
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.Name == methodName)
            .OrderBy(m => m.GetParameters().Count(p => !p.HasDefaultValue) == (arg == null ? 0 : 1) ? 0 : 1)
            .FirstOrDefault() ?? throw new Exception($"no method {typeName}.{methodName}");
        var ps = method.GetParameters();
        var args = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : p.ParameterType == typeof(string) ? "" : null).ToArray();
        object result = method.Invoke(method.IsStatic ? null : target, args);
        if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A tap on a UI object the code wires: its Button (or Toggle) handles the click.
    /// "Path N" taps the N-th (from 0) of the active objects that share that path.</summary>
    static void Click(string path)
    {
        int sp = path.LastIndexOf(' ');
        var go = (sp > 0 && int.TryParse(path.Substring(sp + 1), out int n)
            ? Active().Where(g => PathOf(g.transform) == path.Substring(0, sp)).ElementAtOrDefault(n)
            : GameObject.Find(path)) ?? throw new Exception($"no active object {path}");
        var handlers = go.GetComponents<IPointerClickHandler>();
        if (handlers.Length == 0) throw new Exception($"{path} has nothing to click");
        foreach (var h in handlers) h.OnPointerClick(new PointerEventData { position = Input.mousePosition });
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Active objects in hierarchy order.</summary>
    static IEnumerable<GameObject> Active()
    {
        IEnumerable<GameObject> Walk(Transform t) => new[] { t.gameObject }.Concat(t.Cast<Transform>().Where(c => c.gameObject.activeSelf).SelectMany(Walk));
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Walk);
    }

    string Report()
    {
        var sb = new StringBuilder();
        if (Player.SceneLoads != loads) { sb.Append($"scene: {SceneManager.GetActiveScene().name}\n"); loads = Player.SceneLoads; }
        lock (Player.Log)
        {
            for (; logSeen < Player.Log.Count; logSeen++) sb.Append($"log: {Short(Player.Log[logSeen])}\n");
        }
        var current = new Dictionary<string, string>();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            string path = PathOf(text.transform);
            // Texts that share a path: the first keeps it, the next are "Path 1", "Path 2" (as `click` counts).
            for (int i = 1; current.ContainsKey(path); i++) path = PathOf(text.transform) + " " + i;
            current[path] = text.text;
            if (!texts.TryGetValue(path, out var old) || old != text.text) sb.Append($"text: {path} \"{Escape(text.text)}\"\n");
        }
        texts = current;
        if (Player.QuitRequested) sb.Append("quit\n");
        return sb.ToString();
    }

    /// <summary>An exception's report keeps its message and the game's frames.</summary>
    static string Short(string log) => !log.StartsWith("exception:") ? log
        : string.Join("\n", log.Split('\n').Where((l, i) => i == 0 || l.Contains("/src/")).Take(4));

    static string Escape(string s) => (s ?? "").Replace("\n", "\\n");

    /// <summary>Where a tap reaches the object: the first of its centre, its box's face centres and corners that a ray from the camera hits first (none when hidden); its centre when it has no collider.</summary>
    static Vector3 AimPoint(Camera cam, GameObject go)
    {
        var col = go.GetComponent<Collider>();
        if (col != null)
        {
            var b = col.bounds;
            var offsets = new[] { Vector3.zero, Vector3.up, Vector3.back, Vector3.left, Vector3.right, Vector3.forward, Vector3.down }
                .Concat(Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1) * 0.8f));
            foreach (var offset in offsets)
            {
                var p = cam.WorldToScreenPoint(b.center + Vector3.Scale(offset, b.extents * 0.9f));
                if (p.z > 0 && Physics.Raycast(cam.ScreenPointToRay(p), out var hit) && hit.transform.IsChildOf(go.transform)) return p;
            }
            return -Vector3.forward;
        }
        return cam.WorldToScreenPoint(go.transform.position);
    }

    /// <summary>The active scene and every active object, with its text and, for tagged 3D objects, its screen point.</summary>
    static string Show()
    {
        var sb = new StringBuilder($"scene: {SceneManager.GetActiveScene().name}\n");
        var cam = Camera.main;
        foreach (var go in Active())
        {
            sb.Append(PathOf(go.transform));
            if (go.tag != "Untagged") sb.Append(" #" + go.tag);
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append($" \"{Escape(text.text)}\"");
            if (cam != null && go.tag != "Untagged" && (go.GetComponent<Collider>() != null || go.GetComponent<Renderer>() != null))
            {
                var p = AimPoint(cam, go);
                if (p.z > 0) sb.Append($" @ {p.x:F0} {p.y:F0}");
            }
            sb.Append('\n');
        }
        return sb.ToString();
    }
}
