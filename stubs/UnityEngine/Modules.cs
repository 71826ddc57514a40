// Stand-in for the Unity engine's modules: input, screen, application, debug, assets, audio, animation, camera, physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        static bool held, down, up;
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is ever pressed in this stub, so buttons 1 and 2 always give false, while
        /// Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        // Host side: what the player's hand does before the next frame.
        public static void PressMouse(Vector3 screenPoint) { mousePosition = screenPoint; held = down = true; }
        public static void MoveMouse(Vector3 screenPoint) { mousePosition = screenPoint; }
        public static void ReleaseMouse(Vector3 screenPoint) { mousePosition = screenPoint; held = false; up = true; }
        public static void AddTouch(Touch touch) => touches.Add(touch);

        internal static void EndFrame() { down = up = false; touches.Clear(); }
        internal static void Clear() { EndFrame(); held = false; mousePosition = Vector3.zero; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays at 1280 by 720 unless a caller assigns these fields, while Unity reports
        /// the real window size in read-only properties.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class Application
    {
        public static string persistentDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerDefence");

        public static void LoadLevel(string name) => Engine.LoadLevel(name);

        /// <summary>
        /// The URL is only written to the console here, while Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public static class Debug
    {
        /// <summary>Every line logged, in order.</summary>
        public static readonly List<string> Lines = new List<string>();

        static void Write(string line) { Lines.Add(line); Console.WriteLine(line); }
        public static void Log(object message) => Write("[Log] " + message);
        public static void LogWarning(object message) => Write("[Warning] " + message);
        public static void LogError(object message) => Write("[Error] " + message);
        /// <summary>
        /// Nothing is drawn here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Resources
    {
        /// <summary>Gives a blank placeholder asset named after the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // A blank asset is made for any path, so this never gives null, unlike Unity, which
            // gives null when no asset is at the path.
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return asset;
        }

        public static void UnloadAsset(Object asset) { if (!ReferenceEquals(asset, null)) asset.destroyed = true; }
    }

    public static class GUI
    {
        /// <summary>What OnGUI drew in the last frame.</summary>
        public static readonly List<(Rect rect, Texture texture)> drawn = new List<(Rect, Texture)>();
        public static void DrawTexture(Rect position, Texture image) => drawn.Add((position, image));
    }

    public class Texture : Object { }

    /// <summary>A blank texture.</summary>
    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>How many times it was played, one-shots included.</summary>
        public int timesPlayed;

        public void Play() { isPlaying = true; timesPlayed++; }
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The clip argument is ignored here and only the count goes up, while Unity plays that
        /// clip.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) => timesPlayed++;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public bool IsName(string name) => state == name;
    }

    /// <summary>Every state lasts one second at speed 1.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        internal string state = "";
        internal float normalizedTime;

        public void Play(string stateName) { state = stateName; normalizedTime = 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { state = state, normalizedTime = normalizedTime };

        // Unity rewinds an animator whose object becomes active again.
        internal override void OnBecameActive() => normalizedTime = 0;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public int maxParticles = 1000;
        public int particleCount { get; private set; }
        /// <summary>
        /// The count only grows here, with no cap at maxParticles and no drop as particles die,
        /// unlike Unity.
        /// </summary>
        public void Emit(int count) => particleCount += count;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The active, enabled camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>Orthographic: the screen's height spans twice orthographicSize.</summary>
        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var p = transform.position;
            var origin = new Vector3(p.x + (screenPoint.x - Screen.width / 2f) * unitsPerPixel,
                p.y + (screenPoint.y - Screen.height / 2f) * unitsPerPixel, p.z);
            // The camera's rotation is ignored and every ray points along +z, while Unity builds
            // the ray from the camera's rotation and projection.
            return new Ray(origin, Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            var p = transform.position;
            return new Vector3(Screen.width / 2f + (world.x - p.x) * pixelsPerUnit, Screen.height / 2f + (world.y - p.y) * pixelsPerUnit, world.z - p.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>A box facing the camera; the ray runs along z.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal bool Hit(Ray ray, out float distance)
        {
            var s = Vector3.Scale(transform.lossyScale, size);
            var c = transform.TransformPoint(center);
            // The test ignores the ray's direction and both the box's and the transform's
            // rotation, and it measures only to the box's near z face, while Unity intersects the
            // ray with the rotated box.
            distance = c.z - Mathf.Abs(s.z) / 2f - ray.origin.z;
            return distance >= 0 && Mathf.Abs(ray.origin.x - c.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(ray.origin.y - c.y) <= Mathf.Abs(s.y) / 2f;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active, enabled box collider under the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.Hit(ray, out float distance) || (found && distance >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance };
            }
            return found;
        }
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal bool Overlaps(CircleCollider2D other) =>
            ((Vector2)transform.position - (Vector2)other.transform.position).magnitude <= WorldRadius + other.WorldRadius;

        float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Unity's UI namespace, which GameManager imports; the game uses none of its types.</summary>
    internal static class Namespace { }
}
