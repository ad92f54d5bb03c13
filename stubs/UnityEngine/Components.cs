// Stand-in for Unity's built-in components, input, time, log and prefs, and its UI: only what is called.
// Physics, rendering and sound are not simulated: the ground is the plane y = 0 and a sound is logged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // A pinhole projection onto a 1280 x 720 screen; z is the depth.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(640 + 600 * v.x / v.z, 360 + 600 * v.y / v.z, v.z);
        }
    }

    public class Collider : Component { }

    public class CharacterController : Collider
    {
        public float height = 2f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
            velocity = motion * (1f / Time.deltaTime);
        }
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject;
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, object> values { get; } = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
        public void SetTrigger(string name) => values[name] = true;
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material[] materials { get; } = { new Material(), new Material() };
        public Material material => materials[0];
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + clip.name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition, sizeDelta;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept for the run only.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static string GetString(string key) => prefs.TryGetValue(key, out object v) ? (string)v : "";
        public static void SetString(string key, string value) => prefs[key] = value;
        public static int GetInt(string key) => prefs.TryGetValue(key, out object v) ? (int)v : 0;
    }

    // The host feeds it: SetAxis, SetButton (held), Press (down for the next frame only).
    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), down = new HashSet<string>();

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetButton(string name, bool value) { if (value) held.Add(name); else held.Remove(name); }
        public static void Press(string name) => pressed.Add(name);
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetMouseButtonDown(int button) => down.Contains("Mouse" + button);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<string>();
        }

        internal static void Clear()
        {
            axes.Clear();
            held.Clear();
            pressed.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color;
        public float fillAmount;
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
