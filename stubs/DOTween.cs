// Stand-in for DOTween (DG.Tweening): linear tweens stepped by the engine's frames, in DOTween's
// safe mode (a tween whose target is destroyed dies with no callback; a callback's exception is
// logged and the tweens go on).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal readonly int born = Engine.frame;

        internal abstract bool Dead { get; }
        internal abstract bool Step(float dt);

        protected bool Complete()
        {
            try { onComplete?.Invoke(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            return true;
        }
    }

    public class Tweener : Tween
    {
        internal GameObject target;
        internal float duration, elapsed;
        internal Func<Action<float>> start;
        Action<float> apply;

        internal override bool Dead => target.destroyed;

        internal override bool Step(float dt)
        {
            apply ??= start();
            elapsed = Math.Min(elapsed + dt, duration);
            apply(duration > 0 ? elapsed / duration : 1);
            return elapsed >= duration && Complete();
        }
    }

    public class Sequence : Tween
    {
        readonly Queue<Tween> queue = new Queue<Tween>();

        internal override bool Dead => queue.Count > 0 && queue.Peek().Dead;

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            queue.Enqueue(t);
            return this;
        }

        // A sequence plays on its own from the next frame.
        public void Play() { }

        internal override bool Step(float dt)
        {
            if (queue.Count > 0 && queue.Peek().Step(dt)) queue.Dequeue();
            return queue.Count == 0 && Complete();
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToList())
                if (t.born < Engine.frame && (t.Dead || t.Step(dt))) tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // start runs when the tween starts: it reads the start value and returns what applies progress 0..1.
        static Tweener To(Component target, float duration, Func<Action<float>> start) =>
            DOTween.Add(new Tweener { target = target.gameObject, duration = duration, start = start });

        static Tweener Lerp(Component target, float duration, Func<float> get, Action<float> set, float end) =>
            To(target, duration, () => { float from = get(); return p => set(from + (end - from) * p); });

        static float Shake(float p, int vibrato) => p < 1 ? (float)Math.Sin(p * vibrato * Math.PI) * (1 - p) : 0;

        public static Tweener DOFade(this Graphic g, float end, float duration) => Lerp(g, duration, () => g.alpha, v => g.alpha = v, end);
        public static Tweener DOFade(this CanvasGroup g, float end, float duration) => Lerp(g, duration, () => g.alpha, v => g.alpha = v, end);
        public static Tweener DOValue(this Slider s, float end, float duration) => Lerp(s, duration, () => s.value, v => s.value = v, end);
        public static Tweener DOScaleY(this Transform t, float end, float duration) => Lerp(t, duration, () => t.localScale.y, v => t.localScale.y = v, end);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) => Lerp(t, duration, () => t.localPosition.x, v => t.localPosition.x = v, end);

        /// <summary>
        /// richTextEnabled and the scramble arguments are ignored here. Text is revealed by raw
        /// character count, for example "abcd" at progress 0.5 shows "ab", so rich-text tags can
        /// appear half typed, unlike DOTween.
        /// </summary>
        public static Tweener DOText(this Text t, string end, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            To(t, duration, () => p => t.text = end.Substring(0, (int)(end.Length * p)));

        /// <summary>
        /// randomness and fadeOut are ignored here. The shake is a fixed sine along strength that
        /// always fades to zero, where DOTween picks random directions.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            To(t, duration, () => { Vector3 from = t.localScale; return p => t.localScale = from + strength * Shake(p, vibrato); });

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            To(t, duration, () => { Vector3 from = t.localPosition; return p => t.localPosition = from + strength * Shake(p, vibrato); });
    }
}
