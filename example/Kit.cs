using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What the editor does when a scene or prefab is put together: objects, UI controls wired as
    /// the inspector would, and animator controllers with their clips and events.
    /// </summary>
    internal static class Kit
    {
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static T Add<T>(this GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        public static GameObject Tagged(this GameObject go, string tag)
        {
            go.tag = tag;
            return go;
        }

        public static GameObject Inactive(this GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>A UI object: its position is its centre in screen pixels under the canvas.</summary>
        public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 160, float height = 60)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Picture(string name, Transform parent, Sprite sprite = null)
        {
            var image = Ui(name, parent).AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        /// <summary>A button with an optional caption; each call is wired as the inspector's On Click list.</summary>
        public static Button Button(string name, Transform parent, string caption, params UnityAction[] calls)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            foreach (var call in calls)
            {
                button.onClick.AddPersistentListener(call);
            }
            if (caption != null)
            {
                Label("Text", go.transform, caption);
            }
            return button;
        }

        public static InputField Field(string name, Transform parent)
        {
            var field = Ui(name, parent).AddComponent<InputField>();
            field.textComponent = Label("Text", field.transform);
            return field;
        }

        public static Canvas Canvas(string name = "Canvas")
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            go.tag = "Canvas";
            return go.AddComponent<Canvas>();
        }

        /// <summary>A looping music clip, played on awake.</summary>
        public static void Music(GameObject go, string name)
        {
            var music = go.AddComponent<AudioSource>();
            music.clip = Sound(name, 60);
            music.loop = true;
        }

        public static AudioClip Sound(string name, float seconds = 0.5f)
        {
            return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
        }

        public static AnimationClip Clip(string name, float length, bool loop = false, params (float time, string function)[] events)
        {
            var clip = new AnimationClip { name = name, length = length, isLooping = loop };
            foreach (var e in events)
            {
                clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
            }
            return clip;
        }

        /// <summary>The clip keeps the child at the path (or the object itself, for "") shown or hidden.</summary>
        public static AnimationClip Showing(this AnimationClip clip, string path, bool active)
        {
            clip.SetCurve(path, typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0, clip.length, active ? 1 : 0));
            return clip;
        }

        public static AnimatorState State(string name, AnimationClip clip, params (string parameter, float value)[] when)
        {
            return new AnimatorState
            {
                name = name,
                motion = clip,
                conditions = when.Select(w => new KeyValuePair<string, float>(w.parameter, w.value)).ToArray()
            };
        }

        public static Animator Animate(GameObject go, bool unscaledTime, params AnimatorState[] states)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = go.name, unscaledTime = unscaledTime, states = states.ToList() };
            return animator;
        }

        /// <summary>A UI panel: shown while the parameter is 0; 1 plays a short hide clip that ends with the event.</summary>
        public static Animator PanelAnimator(GameObject go, string parameter, string closeEvent)
        {
            return Animate(go, true,
                State("Shown", Clip("Show", 0.2f), (parameter, 0)),
                State("Hide", Clip("Hide", 0.2f, false, (0.2f, closeEvent)), (parameter, 1)));
        }

        /// <summary>A text effect that plays once: its events fire along a one-second clip.</summary>
        public static Animator OneShot(GameObject go, bool unscaledTime, params (float time, string function)[] events)
        {
            return Animate(go, unscaledTime, State("Play", Clip("Play", 1f, false, events)));
        }
    }
}
