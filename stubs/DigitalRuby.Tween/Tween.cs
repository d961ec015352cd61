// Stand-in for the third-party tween library DigitalRuby.Tween: keyed tweens advanced by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    /// <summary>
    /// Keyed tweens advance each frame through Engine's updater by Time.deltaTime and are all
    /// dropped when Engine resets; a new tween under a key already in use drops the running one
    /// without changing its value.
    /// </summary>
    public enum TweenStopBehavior
    {
        DoNotModify,
        Complete
    }

    /// <summary>
    /// In this stub a tween exposes only its current value and progress, unlike the library's
    /// ITween, which can also be paused, resumed and stopped.
    /// </summary>
    public interface ITween<T>
    {
        T CurrentValue { get; }
        float CurrentProgress { get; }
    }

    public static class TweenScaleFunctions
    {
        public static float QuadraticEaseInOut(float t)
        {
            return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
        }

        public static float QuadraticEaseOut(float t)
        {
            return 1f - (1f - t) * (1f - t);
        }

        public static float CubicEaseOut(float t)
        {
            float u = 1f - t;
            return 1f - u * u * u;
        }

        public static float QuarticEaseOut(float t)
        {
            float u = 1f - t;
            return 1f - u * u * u * u;
        }

        public static float QuarticEaseInOut(float t)
        {
            if (t < 0.5f)
            {
                return 8f * t * t * t * t;
            }
            float u = 1f - t;
            return 1f - 8f * u * u * u * u;
        }
    }

    // One running tween, whatever its value type.
    internal abstract class TweenBase
    {
        public object Key;
        public bool Removed;

        // Advances by dt; returns true once the duration has elapsed.
        public abstract bool Advance(float dt);
        public abstract void SetEnd();
        public abstract void CallProgress();
        public abstract void CallCompletion();
    }

    internal sealed class TweenOf<T> : TweenBase, ITween<T>
    {
        private readonly T start;
        private readonly T end;
        private readonly float duration;
        private readonly Func<float, float> scaleFunc;
        private readonly Func<T, T, float, T> lerp;
        private readonly Action<ITween<T>> progress;
        private readonly Action<ITween<T>> completion;
        private float elapsed;

        public T CurrentValue { get; private set; }
        public float CurrentProgress { get; private set; }

        public TweenOf(object key, T start, T end, float duration, Func<float, float> scaleFunc, Func<T, T, float, T> lerp,
            Action<ITween<T>> progress, Action<ITween<T>> completion)
        {
            Key = key;
            this.start = start;
            this.end = end;
            this.duration = duration;
            this.scaleFunc = scaleFunc;
            this.lerp = lerp;
            this.progress = progress;
            this.completion = completion;
            CurrentValue = start;
        }

        public override bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration)
            {
                SetEnd();
                return true;
            }
            CurrentProgress = Math.Min(elapsed / duration, 1f);
            float scaled = scaleFunc != null ? scaleFunc(CurrentProgress) : CurrentProgress;
            CurrentValue = lerp(start, end, scaled);
            return false;
        }

        public override void SetEnd()
        {
            CurrentProgress = 1f;
            CurrentValue = end;
        }

        public override void CallProgress()
        {
            if (progress != null)
            {
                progress(this);
            }
        }

        public override void CallCompletion()
        {
            if (completion != null)
            {
                completion(this);
            }
        }
    }

    public static class TweenFactory
    {
        private static readonly List<TweenBase> tweens = new List<TweenBase>();

        static TweenFactory()
        {
            Engine.AddUpdater(Update);
            Engine.Resetting += Clear;
        }

        private static void Clear()
        {
            foreach (TweenBase tween in tweens)
            {
                tween.Removed = true;
            }
            tweens.Clear();
        }

        private static bool IsDestroyed(object key)
        {
            return key is UnityEngine.Object o && o == null;
        }

        private static void Run(System.Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.Log("Tween callback failed: " + e);
            }
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (TweenBase tween in tweens.ToArray())
            {
                if (tween.Removed)
                {
                    continue;
                }
                if (IsDestroyed(tween.Key))
                {
                    Remove(tween);
                    continue;
                }
                bool done = tween.Advance(dt);
                Run(tween.CallProgress);
                if (done && !tween.Removed)
                {
                    Remove(tween);
                    Run(tween.CallCompletion);
                }
            }
        }

        private static void Remove(TweenBase tween)
        {
            tween.Removed = true;
            tweens.Remove(tween);
        }

        private static ITween<T> Add<T>(object key, T start, T end, float duration, Func<float, float> scaleFunc, Func<T, T, float, T> lerp,
            Action<ITween<T>> progress, Action<ITween<T>> completion)
        {
            if (key != null)
            {
                RemoveTweenKey(key, TweenStopBehavior.DoNotModify);
            }
            TweenOf<T> tween = new TweenOf<T>(key, start, end, duration, scaleFunc, lerp, progress, completion);
            tweens.Add(tween);
            return tween;
        }

        public static ITween<float> Tween(object key, float start, float end, float duration, Func<float, float> scaleFunc,
            Action<ITween<float>> progress, Action<ITween<float>> completion = null)
        {
            return Add(key, start, end, duration, scaleFunc, (a, b, t) => a + (b - a) * t, progress, completion);
        }

        public static ITween<Vector2> Tween(object key, Vector2 start, Vector2 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector2>> progress, Action<ITween<Vector2>> completion = null)
        {
            return Add(key, start, end, duration, scaleFunc,
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t), progress, completion);
        }

        public static ITween<Vector3> Tween(object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            return Add(key, start, end, duration, scaleFunc,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t), progress, completion);
        }

        public static ITween<Color> Tween(object key, Color start, Color end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Color>> progress, Action<ITween<Color>> completion = null)
        {
            return Add(key, start, end, duration, scaleFunc,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                progress, completion);
        }

        public static ITween<Quaternion> Tween(object key, Quaternion start, Quaternion end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Quaternion>> progress, Action<ITween<Quaternion>> completion = null)
        {
            return Add(key, start, end, duration, scaleFunc, Nlerp, progress, completion);
        }

        // Normalized lerp along the shorter arc.
        private static Quaternion Nlerp(Quaternion a, Quaternion b, float t)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            float x = a.x + (sign * b.x - a.x) * t;
            float y = a.y + (sign * b.y - a.y) * t;
            float z = a.z + (sign * b.z - a.z) * t;
            float w = a.w + (sign * b.w - a.w) * t;
            float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            if (length < 1e-6f)
            {
                return b;
            }
            return new Quaternion(x / length, y / length, z / length, w / length);
        }

        public static void RemoveTweenKey(object key, TweenStopBehavior stopBehavior)
        {
            if (key == null)
            {
                return;
            }
            foreach (TweenBase tween in tweens.ToArray())
            {
                if (tween.Removed || !ReferenceEquals(tween.Key, key))
                {
                    continue;
                }
                Remove(tween);
                if (stopBehavior == TweenStopBehavior.Complete)
                {
                    tween.SetEnd();
                    Run(tween.CallProgress);
                    Run(tween.CallCompletion);
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static ITween<float> Tween(this Component key, float start, float end, float duration, Func<float, float> scaleFunc,
            Action<ITween<float>> progress, Action<ITween<float>> completion = null)
        {
            return TweenFactory.Tween(key, start, end, duration, scaleFunc, progress, completion);
        }

        public static ITween<Vector3> Tween(this Component key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            return TweenFactory.Tween(key, start, end, duration, scaleFunc, progress, completion);
        }

        public static void RemoveTweenKey(this Component key, TweenStopBehavior stopBehavior)
        {
            TweenFactory.RemoveTweenKey(key, stopBehavior);
        }
    }
}
