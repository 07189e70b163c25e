// Plain stand-in for the Unity engine, which cannot run here: the components, values and static
// services that src/, example/ and tests/ use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>
    /// This stub has only five keys, whereas Unity's KeyCode has many more, so the host accepts
    /// only these names.
    /// </summary>
    public enum KeyCode { A, D, LeftArrow, RightArrow, Escape }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject { get; }

        public Collision(GameObject gameObject) => this.gameObject = gameObject;
    }

    public class Animator : Component
    {
        /// <summary>The state it plays, for the screen; it runs only while the animator is enabled.</summary>
        public string playing { get; private set; }
        public bool enabled = true;

        public void Play(string stateName) => playing = stateName;
    }

    /// <summary>Plays nothing aloud; its time runs on by each frame while it plays.</summary>
    public class AudioSource : Component
    {
        public float volume = 1f, time;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = true;
            isPaused = false;
        }

        public void Stop()
        {
            time = 0f;
            isPlaying = isPaused = false;
        }

        public void Pause()
        {
            isPaused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= isPaused;
            isPaused = false;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.GetValueOrDefault(property);
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Engine.up.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Here deltaTime is a fixed 0.02 s, whereas in Unity it is the length of the last frame,
        /// or the fixed step inside FixedUpdate. Time.time is the frame count times this value.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frames * deltaTime;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogDensity;
        public static Color fogColor;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();

        /// <summary>No browser here: the address is written to the console.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open URL " + url);
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
        public bool enabled = true;
    }
}
