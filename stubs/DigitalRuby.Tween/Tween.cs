// Stand-in for the Tween package (DigitalRuby.Tween): a value moved from start to end over a
// duration, each frame handed to the progress callback, then the completion callback.
using System;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public interface ITween<T>
    {
        T CurrentValue { get; }
    }

    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> Linear = t => t;
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The key is ignored here: each call adds its own Vector3Tween component, so tweens
        /// sharing a key run side by side, whereas the Tween package stops the earlier one.
        /// </summary>
        public static ITween<Vector3> Tween(this GameObject gameObject, object key, Vector3 start, Vector3 end, float duration,
            Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            var tween = gameObject.AddComponent<Vector3Tween>();
            tween.Begin(start, end, duration, scaleFunc, progress, completion);
            return tween;
        }
    }

    public class Vector3Tween : MonoBehaviour, ITween<Vector3>
    {
        Vector3 start, end;
        float duration, elapsed;
        Func<float, float> scale;
        Action<ITween<Vector3>> progress, completion;

        public Vector3 CurrentValue { get; private set; }

        internal void Begin(Vector3 start, Vector3 end, float duration, Func<float, float> scale, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion)
        {
            this.start = start; this.end = end; this.duration = duration; this.scale = scale;
            this.progress = progress; this.completion = completion;
            CurrentValue = start;
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            CurrentValue = Vector3.Lerp(start, end, scale(t));
            progress?.Invoke(this);
            if (t < 1) return;
            completion?.Invoke(this);
            Destroy(this);
        }
    }
}
