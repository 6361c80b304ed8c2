// A plain stand-in for the Unity engine: what src/ calls and example/ needs to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum KeyCode { Space, LeftArrow, RightArrow, Escape }
public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, WindowsEditor, Android, WebGLPlayer }

public struct Vector3(float x, float y, float z = 0) { public float x = x, y = y, z = z; }

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
    public static readonly Vector2 zero = new(0, 0), one = new(1, 1), left = new(-1, 0), right = new(1, 0);
    public static Vector2 operator *(Vector2 v, float f) => new(v.x * f, v.y * f);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
}

public struct Quaternion { public static Quaternion identity => new(); }
public struct Color { public float r, g, b, a; }

public static class Random
{
    static readonly System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
    public static Color ColorHSV() => new() { r = random.NextSingle(), g = random.NextSingle(), b = random.NextSingle(), a = 1 };
}

public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

/// <summary>
/// deltaTime is a fixed sixtieth of a second scaled by timeScale, unlike Unity, which measures the
/// real time of the last frame.
/// </summary>
public static class Time { public static float timeScale = 1; public static float deltaTime => timeScale / 60f; }

public static class Input
{
    /// <summary>
    /// Only one key can be held at a time here, unlike Unity's Input, which tracks every key
    /// separately.
    /// </summary>
    internal static KeyCode? held;
    internal static bool freshPress;
    public static bool GetKey(KeyCode key) => held == key;
    public static bool GetKeyDown(KeyCode key) => freshPress && held == key;
}

public static class PlayerPrefs
{
    internal static Dictionary<string, string> values;
    static string FilePath => Application.Setting("GAME_PREFS", Environment.GetEnvironmentVariable("HOME") + "/.catch-game-prefs");
    static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
        ? File.ReadLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new();
    public static int GetInt(string key) => Values.TryGetValue(key, out var v) ? int.Parse(v) : 0;
    public static void SetInt(string key, int value) => Values[key] = value.ToString();
    public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
}

public static class Application
{
    internal static bool quitting;
    internal static string Setting(string name, string otherwise) => Environment.GetEnvironmentVariable(name) ?? otherwise;
    public static string version => Setting("GAME_VERSION", "1.0");
    public static RuntimePlatform platform => Enum.Parse<RuntimePlatform>(Setting("GAME_PLATFORM", "LinuxPlayer"));
    public static string dataPath => Setting("GAME_DATA_PATH", "Game_Data");
    /// <summary>
    /// Quit only sets a flag that the frame loop checks, whereas Unity's Quit closes the running
    /// player.
    /// </summary>
    public static void Quit() => quitting = true;
    public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
}

public class WWW
{
    public string text, error;

    /// <summary>
    /// The download runs to the end inside the constructor, blocking, unlike Unity's WWW, which
    /// loads in the background; GAME_SERVER, when set, replaces the URL's scheme and host.
    /// </summary>
    public WWW(string url)
    {
        var server = Application.Setting("GAME_SERVER", null);
        if (server != null) url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
        try { text = new System.Net.Http.HttpClient().GetStringAsync(url).Result; }
        catch (Exception e) { error = e.GetBaseException().Message; }
    }
}

public class WaitForSeconds(float seconds) { internal float left = seconds; }
public class WaitForEndOfFrame { }
public class Collision2D { }

public class Component
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    internal Component CopyFor(GameObject owner) { var c = (Component)MemberwiseClone(); c.gameObject = owner; return c; }
}

public class Transform : Component
{
    public Vector3 position, localScale = new(1, 1, 1);
    public void Translate(Vector3 v) { position.x += v.x; position.y += v.y; }
}

public class Rigidbody2D : Component { public float gravityScale = 1; internal float velocity; }
public class SpriteRenderer : Component { public Color color; internal bool seen; }
public class BoxCollider2D : Component { }

public class GameObject
{
    public string name;
    internal List<Component> components = new();
    public Transform transform => GetComponent<Transform>();

    public GameObject(string name, bool inScene = true)
    {
        this.name = name;
        AddComponent<Transform>();
        if (inScene) Engine.scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject Find(string name) => Engine.scene.Find(g => g.name == name);
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(string methodName)
    {
        var it = (IEnumerator)Engine.Call(this, methodName);
        if (it.MoveNext()) Engine.routines.Add((this, methodName, it));
    }

    public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name + "(Clone)");
        copy.components = original.components.Select(c => c.CopyFor(copy)).ToList();
        copy.transform.position = position;
        return copy;
    }

    public static void Destroy(GameObject g) => Engine.doomed.Add(g);
}

public static class Engine
{
    public static List<GameObject> scene = new(), doomed = new();
    internal static List<(MonoBehaviour owner, string name, IEnumerator it)> routines = new();

    public static void Reset()
    {
        scene.Clear(); routines.Clear();
        Time.timeScale = 1; Application.quitting = false; PlayerPrefs.values = null;
    }

    internal static object Call(MonoBehaviour m, string method, params object[] args) =>
        m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, args);

    static void Send(GameObject g, string method, params object[] args) =>
        g.components.OfType<MonoBehaviour>().ToList().ForEach(m => Call(m, method, args));

    static bool Meet(Transform a, Transform b) =>
        Math.Abs(a.position.x - b.position.x) * 2 < a.localScale.x + b.localScale.x
        && Math.Abs(a.position.y - b.position.y) * 2 < a.localScale.y + b.localScale.y;

    // Seen by a camera at the origin, 10 units high at 16:9, unless destroyed.
    static void See(GameObject g, bool destroyed = false)
    {
        var sprite = g.GetComponent<SpriteRenderer>();
        var t = g.transform;
        bool seen = !destroyed && Math.Abs(t.position.x) - t.localScale.x / 2 < 80f / 9 && Math.Abs(t.position.y) - t.localScale.y / 2 < 5;
        if (sprite == null || sprite.seen == seen) return;
        sprite.seen = seen;
        if (!seen) Send(g, "OnBecameInvisible");
    }

    public static void Frame(KeyCode? key, bool freshPress)
    {
        Input.held = key;
        Input.freshPress = freshPress;
        var due = routines.ToList();
        foreach (var m in scene.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()))
        {
            if (!m.started) { m.started = true; Call(m, "Start"); }
            Call(m, "Update");
        }
        foreach (var r in due)
        {
            if (!routines.Contains(r) || r.it.Current is WaitForSeconds w && (w.left -= Time.deltaTime) > 1e-4f) continue;
            if (!r.it.MoveNext()) routines.Remove(r);
        }
        foreach (var g in scene.ToList())
        {
            var body = g.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity -= 9.81f * body.gravityScale * Time.deltaTime;
                g.transform.position.y += body.velocity * Time.deltaTime;
                // OnCollisionEnter2D is sent on every frame while the boxes overlap and the body
                // keeps falling through, unlike Unity, which sends it once on first contact and
                // resolves the collision.
                foreach (var other in scene.ToList())
                    if (other != g && other.GetComponent<BoxCollider2D>() != null && Meet(g.transform, other.transform))
                        Send(g, "OnCollisionEnter2D", new Collision2D());
            }
            See(g);
        }
        for (int i = 0; i < doomed.Count; i++)
        {
            See(doomed[i], true);
            scene.Remove(doomed[i]);
            routines.RemoveAll(r => r.owner.gameObject == doomed[i]);
        }
        doomed.Clear();
    }
}
