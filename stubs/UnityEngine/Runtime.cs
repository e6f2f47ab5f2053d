// Stand-in for Unity's runtime services: Time, Input, Screen, Camera, Application, Debug,
// PlayerPrefs (strings in a file), JsonUtility (public fields, through System.Text.Json), audio,
// sprites, renderers and particle systems. Nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 42
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Time
    {
        /// <summary>Inside FixedUpdate this is the fixed step, as in Unity.</summary>
        public static float deltaTime
        {
            get { return Engine.InFixedUpdate ? Engine.FixedDeltaTime : Engine.DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.FixedDeltaTime; }
            set { Engine.FixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return Engine.TimeScale; }
            set { Engine.TimeScale = value; }
        }

        public static float time
        {
            get { return Engine.GameTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return Engine.LevelTime; }
        }

        public static int frameCount
        {
            get { return Engine.FrameCount; }
        }
    }

    public static class Input
    {
        private static bool _held;
        private static bool _down;
        private static bool _up;
        private static KeyCode _key;

        public static Vector3 mousePosition { get; private set; }

        internal static void NewFrame()
        {
            _down = false;
            _up = false;
            _key = KeyCode.None;
        }

        internal static void Press(Vector3 position)
        {
            mousePosition = position;
            _held = true;
            _down = true;
        }

        internal static void Release(Vector3 position)
        {
            mousePosition = position;
            _held = false;
            _up = true;
        }

        internal static void KeyPressed(KeyCode key)
        {
            _key = key;
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0, the left button, is tracked in this stub, so any other button always
            // reads as up, unlike Unity, which reports each mouse button.
            return button == 0 && _held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && _key == key;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The size is fixed at 1920 by 1080 in this stub, unlike Unity, which reports the
            // actual screen or window, so Camera.aspect and ScreenToWorldPoint always use these
            // values.
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    /// <summary>An orthographic camera: screen pixels map onto the view around the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                var go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(
                p.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                p.y + (position.y / Screen.height * 2 - 1) * orthographicSize,
                p.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var world = ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
            return new Ray(world, new Vector3(0, 0, 1));
        }
    }

    public class Canvas : Behaviour
    {
    }

    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            // Always Android in this stub, unlike Unity, which reports the platform the player
            // runs on; isEditor and identifier are likewise fixed values.
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            get { return "local.game"; }
        }

        /// <summary>From the machine's culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru":
                        return SystemLanguage.Russian;
                    case "en":
                        return SystemLanguage.English;
                    default:
                        return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>Ends the host after the current frame.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        private static readonly object Lock = new object();

        public static void Log(object message)
        {
            lock (Lock)
            {
                Console.Out.WriteLine(message);
                Console.Out.Flush();
            }
        }

        private static void LogError(object message)
        {
            lock (Lock)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    /// <summary>Strings in a JSON file; the environment variable PLAYERPREFS_FILE names it.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json"; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (Values)
            {
                return Values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (Values)
            {
                Values[key] = value;
                // Every change is written to the file at once, whereas Unity keeps changes in
                // memory until PlayerPrefs.Save is called or the application quits.
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (Values)
            {
                Values.Clear();
                Save();
            }
        }

        private static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // System.Text.Json also writes public properties and skips private fields marked
            // SerializeField, unlike Unity's JsonUtility, which writes only serializable fields,
            // including those private ones.
            return JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays a clip for the clip's length of real time; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _end;

        public bool isPlaying
        {
            get { return _playing && (loop || Engine.UnscaledTime < _end); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _end = Engine.UnscaledTime + clip.length;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        /// <summary>The stand-in ships no shaders.</summary>
        public static Shader Find(string name)
        {
            return null;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        [NonSerialized] private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetFloat(string name, float value)
        {
            _values[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            _values[name] = value;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        [NonSerialized] private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    /// <summary>Plays for its duration of scaled time once started; nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _end;

        public bool isPlaying
        {
            get { return _playing && Time.time < _end; }
        }

        public void Play()
        {
            _playing = true;
            _end = Time.time + duration;
        }

        public void Stop()
        {
            _playing = false;
        }

        public bool IsAlive()
        {
            return isPlaying;
        }
    }
}
