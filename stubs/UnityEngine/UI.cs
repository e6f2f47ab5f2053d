// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.SceneManagement, UnityEngine.Rendering and UnityEngine.AI: the controls hold their
// values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired as the inspector would: it is copied with the object and re-pointed at the copy.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public object target;
        public MethodInfo method;
        public object[] arguments;

        internal void Invoke(object eventArgument)
        {
            var parameters = method.GetParameters().Length;
            var args = arguments ?? (parameters == 0 ? null : new[] { eventArgument });
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    public abstract class UnityEventBase
    {
        private List<PersistentCall> _persistent = new List<PersistentCall>();

        /// <summary>What the inspector's event list holds: a public method of a scene or prefab object, with an optional constant argument.</summary>
        public void AddPersistentListener(Delegate call, params object[] arguments)
        {
            _persistent.Add(new PersistentCall
            {
                target = call.Target,
                method = call.Method,
                arguments = arguments.Length == 0 ? null : arguments
            });
        }

        internal void InvokePersistent(object eventArgument)
        {
            foreach (var call in _persistent.ToList())
            {
                call.Invoke(eventArgument);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var listener in _listeners.ToList())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var listener in _listeners.ToList())
            {
                try
                {
                    listener(arg0);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        private float _fillAmount = 1;

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public bool supportRichText = true;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Setting the value raises onValueChanged when it changes, as in Unity.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        private float _value;

        public float value
        {
            get { return _value; }
            set
            {
                // The value is always clamped to 0..1 in this stub, unlike Unity's Slider, which
                // clamps to its minValue and maxValue; those default to 0 and 1, so only sliders
                // with other bounds differ.
                var clamped = Mathf.Clamp01(value);
                if (clamped == _value)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int _value;

        public int value
        {
            get { return _value; }
            set
            {
                var clamped = Math.Max(0, Math.Min(value, options.Count - 1));
                if (clamped == _value)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>The Text that shows the field's content.</summary>
        public Text textComponent;
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set
            {
                var newText = value ?? string.Empty;
                if (newText == _text)
                {
                    return;
                }
                _text = newText;
                if (textComponent != null)
                {
                    textComponent.text = newText;
                }
                onValueChanged.Invoke(newText);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        internal bool IsValid()
        {
            return name != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return name == Engine.ActiveScene
                ? Engine.SceneObjects().Where(o => o.transform.parent == null).ToArray()
                : new GameObject[0];
        }
    }

    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        /// <summary>Progress stops at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                // An unknown scene throws here, unlike Unity, which logs an error and returns null
                // for a scene not in the build.
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            }
            var operation = new Engine.AsyncLoad(sceneName);
            Engine.PendingAsync = operation;
            return operation;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { name = name == Engine.ActiveScene ? name : null };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded.");
            }
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.AI
{
    /// <summary>Boss.cs imports this namespace; nothing in it is called.</summary>
    internal static class NavMesh
    {
    }
}
