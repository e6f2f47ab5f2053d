// Stand-in for Unity's Animator. The controller that the host gives each prefab lists its states,
// the parameter values that select each one, and their clips; a clip has a length, animation
// events (a method called by name on the object's behaviours at a time) and, where the animation
// shows or hides a part, an m_IsActive curve for that child.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }

        /// <summary>Steps: the value of the last key at or before the time.</summary>
        public float Evaluate(float time)
        {
            // Unity interpolates between keys along their tangents; here the curve holds each
            // key's value until the next key, and a time before the first key gives the first
            // key's value.
            var value = keys.Length > 0 ? keys[0].value : 0;
            foreach (var key in keys)
            {
                if (key.time <= time)
                {
                    value = key.value;
                }
            }
            return value;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool isLooping;
        internal readonly List<AnimationEvent> Events = new List<AnimationEvent>();
        internal readonly List<KeyValuePair<string, AnimationCurve>> ActiveCurves = new List<KeyValuePair<string, AnimationCurve>>();

        public void AddEvent(AnimationEvent evt)
        {
            Events.Add(evt);
        }

        /// <summary>Only the GameObject's m_IsActive property is animated here.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Unity accepts any component type and property path; here anything else throws at
            // once.
            if (type != typeof(GameObject) || propertyName != "m_IsActive")
            {
                throw new NotSupportedException("The stand-in animates only m_IsActive.");
            }
            ActiveCurves.Add(new KeyValuePair<string, AnimationCurve>(relativePath, curve));
        }
    }

    public class AnimatorState
    {
        public string name;
        public AnimationClip motion;
        /// <summary>Parameter values that must all hold for the animator to move to this state.</summary>
        public KeyValuePair<string, float>[] conditions = new KeyValuePair<string, float>[0];
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The first state is the default one.</summary>
        public List<AnimatorState> states = new List<AnimatorState>();
        /// <summary>UI animators run in unscaled time, so they play while the game is paused.</summary>
        public bool unscaledTime;

        public AnimationClip[] animationClips
        {
            get { return states.Where(s => s.motion != null).Select(s => s.motion).Distinct().ToArray(); }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string Name;

        public bool IsName(string name)
        {
            // Unity's full-path form uses the layer name, "Base Layer." for the default layer;
            // here only the prefix "Base." is matched, and GetCurrentAnimatorStateInfo ignores the
            // layer index.
            return Name != null && (name == Name || name == "Base." + Name);
        }
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> All = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        [NonSerialized] private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        [NonSerialized] private AnimatorState _state;
        [NonSerialized] private float _time;

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value ? 1 : 0;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { Name = _state?.name };
        }

        private bool Holds(AnimatorState state)
        {
            return state.conditions.Length > 0 && state.conditions.All(c =>
                (_parameters.TryGetValue(c.Key, out var v) ? v : 0) == c.Value);
        }

        internal void Tick(float scaledDelta, float unscaledDelta)
        {
            var controller = runtimeAnimatorController;
            if (controller == null || controller.states.Count == 0)
            {
                return;
            }
            // A state is entered at once, from any state, as soon as all its conditions hold, with
            // none of the blend, exit time or transition duration of Unity's transitions.
            var next = controller.states.FirstOrDefault(Holds) ?? _state ?? controller.states[0];
            if (next != _state)
            {
                _state = next;
                _time = -1e-6f;
            }
            var clip = _state.motion;
            if (clip == null)
            {
                return;
            }
            var from = _time;
            var to = _time + (controller.unscaledTime ? unscaledDelta : scaledDelta) * speed;
            if (!clip.isLooping && from >= clip.length)
            {
                return;
            }
            if (!clip.isLooping && to > clip.length)
            {
                to = clip.length;
            }
            _time = to;
            var state = _state;
            while (true)
            {
                var end = clip.isLooping ? Math.Min(to, clip.length) : to;
                ApplyCurves(clip, end);
                foreach (var e in clip.Events.Where(e => e.time > from && e.time <= end).ToList())
                {
                    Engine.SendMessage(gameObject, e.functionName, e.stringParameter);
                    if (_destroyed || _state != state || !isActiveAndEnabled)
                    {
                        return;
                    }
                }
                if (!clip.isLooping || to < clip.length || clip.length <= 0)
                {
                    return;
                }
                to -= clip.length;
                from = -1e-6f;
                _time = to;
            }
        }

        private void ApplyCurves(AnimationClip clip, float time)
        {
            foreach (var curve in clip.ActiveCurves)
            {
                var target = transform;
                foreach (var part in curve.Key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    target = target?.Find(part);
                }
                var active = curve.Value.Evaluate(Math.Max(0, time)) > 0.5f;
                if (target != null && target.gameObject.activeSelf != active)
                {
                    target.gameObject.SetActive(active);
                }
            }
        }
    }
}
