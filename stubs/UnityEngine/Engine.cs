// Stand-in for Unity's player loop: scene objects, the life cycle messages, frames of simulated
// time, scene loading and the host's input. The host program (example/) builds the scenes and
// drives the frames through this class; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Phase
        {
            Start,
            Fixed,
            Frame
        }

        /// <summary>One frame is 1/50 s of unscaled time.</summary>
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        private static readonly ConcurrentQueue<Action> MainThread = new ConcurrentQueue<Action>();
        private static readonly Queue<Action> InputQueue = new Queue<Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> MethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static int _prefabDepth;
        private static int _suspendAwake;
        private static bool _building;
        private static string _pendingScene;
        private static float _fixedAccumulator;

        internal static int FixedStep;
        internal static bool InFixedUpdate;
        internal static float DeltaTime;
        internal static float UnscaledTime;
        internal static float GameTime;
        internal static float LevelTime;
        internal static int FrameCount;
        internal static float TimeScale = 1;
        internal static float FixedDeltaTime = 0.02f;
        internal static AsyncLoad PendingAsync;

        public static string ActiveScene { get; private set; } = string.Empty;
        public static bool QuitRequested { get; internal set; }

        internal static bool InPrefab
        {
            get { return _prefabDepth > 0; }
        }

        /// <summary>Builds a template outside the scene: it gets no Awake or Update and no tag lookup finds it.</summary>
        public static T Prefab<T>(Func<T> build)
        {
            _prefabDepth++;
            try
            {
                return build();
            }
            finally
            {
                _prefabDepth--;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneBuilders[name] = build;
        }

        public static bool HasScene(string name)
        {
            return SceneBuilders.ContainsKey(name);
        }

        /// <summary>Runs an action on the game's thread before the next frame.</summary>
        public static void Post(Action action)
        {
            MainThread.Enqueue(action);
        }

        public static void MouseDown(float x, float y)
        {
            InputQueue.Enqueue(() => Input.Press(new Vector3(x, y, 0)));
        }

        public static void MouseUp(float x, float y)
        {
            InputQueue.Enqueue(() => Input.Release(new Vector3(x, y, 0)));
        }

        public static void KeyDown(KeyCode key)
        {
            InputQueue.Enqueue(() => Input.KeyPressed(key));
        }

        /// <summary>What the system does when the app loses or regains focus.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (var b in Behaviours.ToList())
            {
                if (!b._destroyed && b.gameObject.activeInHierarchy)
                {
                    if (hasFocus)
                    {
                        Send(b, "OnApplicationPause", false);
                        Send(b, "OnApplicationFocus", true);
                    }
                    else
                    {
                        Send(b, "OnApplicationFocus", false);
                        Send(b, "OnApplicationPause", true);
                    }
                }
            }
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return Objects.Where(o => !o._destroyed);
        }

        public static void LoadScene(string name)
        {
            if (!SceneBuilders.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered.");
            }
            foreach (var go in Objects.ToList())
            {
                DestroyNow(go);
            }
            Objects.Clear();
            Behaviours.Clear();
            Animator.All.Clear();
            PendingDestroy.Clear();
            LevelTime = 0;
            ActiveScene = name;
            _building = true;
            try
            {
                SceneBuilders[name]();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in Objects.ToList())
            {
                if (go.activeInHierarchy)
                {
                    AwakeObject(go);
                }
            }
        }

        internal static void RequestScene(string name)
        {
            if (!SceneBuilders.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered.");
            }
            _pendingScene = name;
        }

        public static void Run(float seconds)
        {
            var frames = (int)Math.Round(seconds / FrameTime);
            for (var i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>One frame: posted actions, input, Start, FixedUpdate steps, Update, coroutines, animators, LateUpdate, then destruction and scene loads.</summary>
        public static void Frame()
        {
            while (MainThread.TryDequeue(out var action))
            {
                Invoke(action);
            }
            Input.NewFrame();
            if (InputQueue.Count > 0)
            {
                InputQueue.Dequeue()();
            }
            FrameCount++;
            DeltaTime = FrameTime * TimeScale;
            UnscaledTime += FrameTime;
            GameTime += DeltaTime;
            LevelTime += DeltaTime;

            foreach (var b in Behaviours.ToList())
            {
                if (!b._started && b._awoken && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }

            _fixedAccumulator += DeltaTime;
            while (_fixedAccumulator >= FixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= FixedDeltaTime;
                FixedStep++;
                InFixedUpdate = true;
                foreach (var b in Behaviours.ToList())
                {
                    if (b._started && b.isActiveAndEnabled)
                    {
                        Send(b, "FixedUpdate");
                    }
                }
                InFixedUpdate = false;
                StepCoroutines(Phase.Fixed);
            }

            foreach (var b in Behaviours.ToList())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
            StepCoroutines(Phase.Frame);
            foreach (var animator in Animator.All.ToList())
            {
                if (!animator._destroyed && animator.isActiveAndEnabled)
                {
                    animator.Tick(DeltaTime, FrameTime);
                }
            }
            foreach (var b in Behaviours.ToList())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    Send(b, "LateUpdate");
                }
            }

            foreach (var obj in PendingDestroy.ToList())
            {
                DestroyNow(obj);
            }
            PendingDestroy.Clear();
            if (PendingAsync != null)
            {
                PendingAsync.Advance();
            }
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        private static void StepCoroutines(Phase phase)
        {
            foreach (var b in Behaviours.ToList())
            {
                if (b._coroutines.Count == 0 || b._destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in b._coroutines.ToList())
                {
                    c.Step(phase);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            if (go._inScene)
            {
                Objects.Add(go);
            }
        }

        internal static void MoveToScene(GameObject go, bool inScene)
        {
            go._inScene = inScene;
            if (inScene)
            {
                Objects.Add(go);
                foreach (var b in go._components.OfType<MonoBehaviour>())
                {
                    Behaviours.Add(b);
                }
                foreach (var a in go._components.OfType<Animator>())
                {
                    Animator.All.Add(a);
                }
            }
            else
            {
                Objects.Remove(go);
                Behaviours.RemoveAll(b => b._gameObject == go);
                Animator.All.RemoveAll(a => a._gameObject == go);
            }
            foreach (var child in go.transform._children)
            {
                MoveToScene(child.gameObject, inScene);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (!component.gameObject._inScene)
            {
                return;
            }
            if (component is Animator animator)
            {
                Animator.All.Add(animator);
            }
            if (component is MonoBehaviour b)
            {
                Behaviours.Add(b);
                if (!_building && _suspendAwake == 0 && b.gameObject.activeInHierarchy)
                {
                    AwakeBehaviour(b);
                }
            }
        }

        internal static void SuspendAwake()
        {
            _suspendAwake++;
        }

        internal static void ResumeAwake(GameObject root)
        {
            _suspendAwake--;
            if (_suspendAwake == 0 && !_building && root._inScene && root.activeInHierarchy)
            {
                AwakeObject(root);
            }
        }

        private static void AwakeObject(GameObject go)
        {
            if (!go.activeInHierarchy || go._destroyed)
            {
                return;
            }
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
            {
                AwakeBehaviour(b);
            }
            foreach (var audio in go._components.OfType<AudioSource>())
            {
                if (audio.playOnAwake && !audio.isPlaying)
                {
                    audio.Play();
                }
            }
            foreach (var child in go.transform._children.ToList())
            {
                AwakeObject(child.gameObject);
            }
        }

        private static void AwakeBehaviour(MonoBehaviour b)
        {
            if (b._awoken || b._destroyed)
            {
                return;
            }
            b._awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b._destroyed)
            {
                Send(b, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go._inScene || _building)
            {
                return;
            }
            if (active)
            {
                AwakeOrEnable(go);
            }
            else
            {
                Disable(go);
            }
        }

        private static void AwakeOrEnable(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (!b._awoken)
                {
                    AwakeBehaviour(b);
                }
                else if (b.enabled)
                {
                    Send(b, "OnEnable");
                }
            }
            foreach (var child in go.transform._children.ToList())
            {
                AwakeOrEnable(child.gameObject);
            }
        }

        private static void Disable(GameObject go)
        {
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
            {
                b.StopAllCoroutines();
                if (b._awoken && b.enabled)
                {
                    Send(b, "OnDisable");
                }
            }
            foreach (var child in go.transform._children.ToList())
            {
                if (child.gameObject._activeSelf)
                {
                    Disable(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b._awoken && b.gameObject.activeInHierarchy && b.gameObject._inScene)
            {
                Send(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!PendingDestroy.Contains(obj))
            {
                PendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go._components.ToList())
                {
                    DestroyComponent(c);
                }
                go._destroyed = true;
                if (go.transform._parent != null)
                {
                    go.transform._parent._children.Remove(go.transform);
                }
                Objects.Remove(go);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b._awoken && b._gameObject._inScene)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy)
                    {
                        Send(b, "OnDisable");
                    }
                    Send(b, "OnDestroy");
                }
                Behaviours.Remove(b);
            }
            if (c is Animator a)
            {
                Animator.All.Remove(a);
            }
            c._destroyed = true;
        }

        private static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var method = FindMethod(b.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                // Any message method that returns IEnumerator is started as a coroutine here,
                // Awake and Update included, whereas Unity lets Start and some event messages run
                // as coroutines but not Awake or Update.
                var result = method.Invoke(b, args.Length == 0 ? null : args);
                if (result is IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Calls a method by name on every behaviour of the object, as an animation event or SendMessage does.</summary>
        internal static void SendMessage(GameObject go, string method, object argument)
        {
            // Behaviours on an inactive object still get the call here, unlike Unity's
            // SendMessage, which sends nothing to inactive objects. A behaviour that lacks the
            // method is passed over silently, where Unity's SendMessage by default logs an error
            // when no component receives the message.
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (b._destroyed)
                {
                    continue;
                }
                if (argument != null && FindMethod(b.GetType(), method, 1) != null)
                {
                    Send(b, method, argument);
                }
                else
                {
                    Send(b, method);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            lock (MethodCache)
            {
                var key = (type, name, parameterCount);
                if (!MethodCache.TryGetValue(key, out var found))
                {
                    for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                        if (found != null)
                        {
                            break;
                        }
                    }
                    MethodCache[key] = found;
                }
                return found;
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal class AsyncLoad : AsyncOperation
        {
            private readonly string _scene;

            internal AsyncLoad(string scene)
            {
                _scene = scene;
            }

            /// <summary>Progress grows a tenth a frame and stops at 0.9 until activation is allowed.</summary>
            internal void Advance()
            {
                if (progress < 0.9f)
                {
                    progress = Math.Min(0.9f, progress + 0.1f);
                    return;
                }
                if (allowSceneActivation)
                {
                    PendingAsync = null;
                    progress = 1;
                    LoadScene(_scene);
                    isDone = true;
                }
            }
        }
    }
}
