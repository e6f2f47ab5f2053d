// Stand-in for Unity's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// This stub's AsyncOperation has only progress, isDone and allowSceneActivation, unlike
    /// Unity's, which also offers priority and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>
    /// Runs its first step at once; then a step each frame after Update (null), after the scaled
    /// seconds (WaitForSeconds), after the next FixedUpdate, when an AsyncOperation is done, or
    /// when a nested coroutine ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _waitFrame;
        private float _waitUntil;

        internal bool Finished { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Finished = true;
        }

        private bool Ready(Engine.Phase phase)
        {
            switch (_wait)
            {
                case null:
                    return phase == Engine.Phase.Frame && Time.frameCount > _waitFrame;
                case WaitForSeconds _:
                    return phase == Engine.Phase.Frame && Time.time >= _waitUntil;
                case WaitForFixedUpdate _:
                    return phase == Engine.Phase.Fixed && Engine.FixedStep > _waitFrame;
                case AsyncOperation op:
                    return phase == Engine.Phase.Frame && op.isDone;
                case Coroutine c:
                    return phase == Engine.Phase.Frame && c.Finished;
                default:
                    return phase == Engine.Phase.Frame && Time.frameCount > _waitFrame;
            }
        }

        internal void Step(Engine.Phase phase)
        {
            if (Finished || (phase != Engine.Phase.Start && !Ready(phase)))
            {
                return;
            }
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finished = true;
                    return;
                }
                if (Finished)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = current;
                _waitFrame = current is WaitForFixedUpdate ? Engine.FixedStep : Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    _waitUntil = Time.time + seconds.Seconds;
                }
                return;
            }
            Finished = true;
            _owner._coroutines.Remove(this);
        }
    }
}
