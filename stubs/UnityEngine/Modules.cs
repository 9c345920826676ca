// Stand-in for Unity's modules that the scripts touch: camera, prefs, console, audio, animation,
// sprites, 2D physics and the Android bridge. Unity is not rebuilt: there is no sound device, no
// clips, no renderer and no Android device here; each part keeps its state for the host to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>Orthographic: the screen centre is at the camera, orthographicSize is half the visible height.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (point.x - Screen.width / 2f) * unit, at.y + (point.y - Screen.height / 2f) * unit, point.z);
        }
    }

    /// <summary>Kept in a file in Application.persistentDataPath, written on Save.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            return values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string v;
            return values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>No sound device: keeps what was asked of it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>No clips: keeps the triggers and bools that were set, for the host and the tests to read.</summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public readonly List<string> triggers = new List<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            names[hash] = name;
            return hash;
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetTrigger(int id) { triggers.Add(names[id]); }
        public void SetBool(int id, bool value) { bools[names[id]] = value; }
    }

    /// <summary>A blank placeholder with a size.</summary>
    public class Sprite : Object
    {
        public readonly Vector2 size;

        public Sprite(string name, float width, float height)
        {
            this.name = name;
            size = new Vector2(width, height);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                Vector2 size = sprite == null ? Vector2.zero : sprite.size;
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector3 sa = transform.localScale, sb = other.transform.localScale;
            return Mathf.Abs(a.x - b.x) * 2 < size.x * Mathf.Abs(sa.x) + other.size.x * Mathf.Abs(sb.x)
                && Mathf.Abs(a.y - b.y) * 2 < size.y * Mathf.Abs(sa.y) + other.size.y * Mathf.Abs(sb.y);
        }
    }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;

        /// <summary>Only impulses are asked for: the velocity changes at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity = velocity + force / mass;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>Moves the bodies, then sends OnTriggerEnter2D to both objects of each pair of colliders that begin to overlap.</summary>
        internal static void Step(List<GameObject> objects)
        {
            List<BoxCollider2D> colliders = new List<BoxCollider2D>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    body.velocity = body.velocity + gravity * (body.gravityScale * Time.deltaTime);
                    go.transform.position = go.transform.position + (Vector3)(body.velocity * Time.deltaTime);
                }
                BoxCollider2D box = go.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled) colliders.Add(box);
            }
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].Overlaps(colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach ((BoxCollider2D a, BoxCollider2D b) in now)
            {
                if (touching.Contains((a, b)) || a.destroyed || b.destroyed) continue;
                foreach (Component c in a.gameObject.components.ToArray()) Host.Send(c, "OnTriggerEnter2D", b);
                foreach (Component c in b.gameObject.components.ToArray()) Host.Send(c, "OnTriggerEnter2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }

    /// <summary>No Android device: keeps every call made on it.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public readonly string className;
        public readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            return this is T ? (T)(object)this : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string)) return (T)(object)(className + "." + fieldName);
            if (fieldName == "currentActivity") return (T)(object)AndroidJavaClass.currentActivity;
            return default(T);
        }

        /// <summary>No Java object stands behind a stand-in, so there is no reference to release.</summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>UnityPlayer's activity: its calls list records each startActivity intent.</summary>
        public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity");

        public AndroidJavaClass(string className) : base(className) { }
    }
}
