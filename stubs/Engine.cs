// Plain stand-in for the Unity engine, which cannot run here: the objects of a scene and the engine
// loop that calls the scripts, with only what src/, example/ and tests/ use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>The first live component of type T on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.components.FirstOrDefault(c => c is T && c.gameObject.activeSelf) as T;

        /// <summary>A GameObject leaves the world with its components and their pending Invokes.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.components.ForEach(c => c.destroyed = true);
                Engine.objects.Remove(go);
            }
            Engine.components.RemoveAll(c => c.destroyed);
            Engine.invokes.RemoveAll(i => i.target.destroyed);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject go) go.kept = true;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        public string tag;
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the method, private or public, on each script of the object that has it.</summary>
        public void SendMessage(string method, object value)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, method, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the method at the end of the frame in which that many seconds have passed.</summary>
        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add((this, methodName, Engine.frames + (int)Math.Ceiling(time / Time.deltaTime - 0.001f)));
    }

    /// <summary>
    /// The engine loop, for the host: it builds scenes by name, starts a new game, takes key presses
    /// and runs one frame of 0.02 s at a time.
    /// </summary>
    public static class Engine
    {
        /// <summary>Builds the named scene's objects and fills their fields; Awake follows.</summary>
        public static Action<string> buildScene;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(MonoBehaviour target, string method, int frame)> invokes = new List<(MonoBehaviour, string, int)>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static int frames;

        /// <summary>Everything destroyed, time at 0, keys up, then the scene loaded.</summary>
        public static void NewGame(string scene)
        {
            objects.ToList().ForEach(Object.Destroy);
            held.Clear();
            down.Clear();
            up.Clear();
            frames = 0;
            Cursor.visible = true;
            SceneManager.pending = null;
            Load(scene);
        }

        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        public static void Frame()
        {
            var scripts = components.OfType<MonoBehaviour>().ToList();
            foreach (var script in scripts.Where(s => !s.started && s.gameObject.activeSelf))
            {
                script.started = true;
                Call(script, "Start", null);
            }
            scripts.ForEach(s => Call(s, "FixedUpdate", null));
            foreach (var body in components.OfType<Rigidbody>().Where(b => b.gameObject.activeSelf))
            {
                Vector3 p = body.transform.position, v = body.velocity;
                body.transform.position = new Vector3(p.x + v.x * Time.deltaTime, p.y + v.y * Time.deltaTime, p.z + v.z * Time.deltaTime);
            }
            scripts.ForEach(s => Call(s, "Update", null));
            for (int i; (i = invokes.FindIndex(x => x.frame <= frames + 1)) >= 0;)
            {
                var due = invokes[i];
                invokes.RemoveAt(i);
                Call(due.target, due.method, null);
            }
            foreach (var audio in components.OfType<AudioSource>().Where(a => a.isPlaying)) audio.time += Time.deltaTime;
            frames++;
            down.Clear();
            up.Clear();
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                Load(scene);
            }
        }

        static void Load(string scene)
        {
            objects.Where(o => !o.kept).ToList().ForEach(Object.Destroy);
            SceneManager.active = scene;
            RenderSettings.fog = false;
            int first = components.Count;
            buildScene(scene);
            components.Skip(first).OfType<MonoBehaviour>().ToList().ForEach(s => Call(s, "Awake", null));
        }

        /// <summary>Calls a message on a live script of an active object, where the script has it.</summary>
        internal static void Call(MonoBehaviour script, string method, object value)
        {
            if (script.destroyed || !script.gameObject.activeSelf) return;
            var m = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            m?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string active, pending;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Done at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}
