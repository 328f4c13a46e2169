// Stand-in for Android.Animation (Mono.Android): animators run on the main thread's frames (every 16 ms) from
// Start to the end of their duration (times ValueAnimator.DurationScale), setting the animated values and
// raising start, update and end, as on a phone. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Animation
{
    public interface ITypeEvaluator : Android.Runtime.IJavaObject
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    /// <summary>Interpolates two ARGB colours channel by channel.</summary>
    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        /// <summary>
        /// Each sRGB channel is blended directly, e.g. 0xFF000000 to 0xFFFFFFFF at 0.5 gives 127.5,
        /// which rounds to even 128, so 0xFF808080; Android's ArgbEvaluator (API 26 on) blends in
        /// linear light instead, so its midpoints differ.
        /// </summary>
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue)
        {
            int start = (int)startValue, end = (int)endValue;
            int Channel(int shift) => (int)Math.Round(((start >> shift) & 0xFF) + ((((end >> shift) & 0xFF) - ((start >> shift) & 0xFF)) * fraction));
            return Channel(24) << 24 | Channel(16) << 16 | Channel(8) << 8 | Channel(0);
        }
    }

    /// <summary>Base of animators: start, end and cancel with their listeners.</summary>
    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> listeners = new List<IAnimatorListener>();

        public virtual long Duration { get; protected set; } = 300;

        public virtual long StartDelay { get; set; }

        public bool IsRunning { get; protected set; }

        public bool IsStarted { get; protected set; }

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        /// <summary>
        /// This stub has no repeat count, so this event is never raised and OnAnimationRepeat is
        /// never called; Android raises both at each repeat.
        /// </summary>
        public event EventHandler AnimationRepeat;

        public void AddListener(IAnimatorListener listener) => listeners.Add(listener);

        public void RemoveListener(IAnimatorListener listener) => listeners.Remove(listener);

        public void RemoveAllListeners() => listeners.Clear();

        public abstract void Start();

        public abstract void Cancel();

        public abstract void End();

        protected void NotifyStart()
        {
            foreach (var listener in listeners.ToList())
                listener.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
        }

        protected void NotifyEnd()
        {
            foreach (var listener in listeners.ToList())
                listener.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        protected void NotifyCancel()
        {
            foreach (var listener in listeners.ToList())
                listener.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
        }

        public interface IAnimatorListener : Android.Runtime.IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    /// <summary>Animates a value from the first to the last given value over the duration.</summary>
    public class ValueAnimator : Animator
    {
        const int FrameMillis = 16;

        float[] floatValues;
        int[] intValues;
        ITypeEvaluator evaluator;
        long startTime;
        int generation;

        /// <summary>
        /// The device's animator duration scale (developer options): 1 plays animations at their length, 0 ends
        /// them at the next frame.
        /// </summary>
        public static float DurationScale { get; set; } = 1;

        public float AnimatedFraction { get; private set; }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { intValues = values };

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { floatValues = values };

        public void SetIntValues(params int[] values)
        {
            intValues = values;
            floatValues = null;
        }

        public void SetFloatValues(params float[] values)
        {
            floatValues = values;
            intValues = null;
        }

        public virtual ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void SetEvaluator(ITypeEvaluator typeEvaluator) => evaluator = typeEvaluator;

        /// <summary>
        /// The property name is ignored and the single animated value is returned; Android returns
        /// the named holder's value, or null for a name it does not animate.
        /// </summary>
        public Java.Lang.Object GetAnimatedValue(string propertyName) => AnimatedValue;

        /// <summary>Called before the first frame (an object animator reads its target's current value here).</summary>
        protected virtual void OnStarting()
        {
        }

        internal float[] FloatValues => floatValues;

        internal int[] IntValues => intValues;

        public override void Start()
        {
            // Only the main looper is accepted here; Android lets an animator start on any thread
            // that has a Looper.
            if (!Looper.MainLooper.IsCurrentThread)
                throw new Android.Util.AndroidRuntimeException("Animators may only be run on Looper threads");
            if (IsStarted)
                Cancel();
            int run = ++generation;
            IsStarted = true;
            OnStarting();
            var handler = new Handler(Looper.MainLooper);
            handler.PostDelayed(() =>
            {
                if (run != generation)
                    return;
                IsRunning = true;
                startTime = Looper.MainLooper.UptimeMillis;
                NotifyStart();
                Frame(run, handler);
            }, (long)(StartDelay * DurationScale));
        }

        void Frame(int run, Handler handler)
        {
            if (run != generation)
                return;
            long length = (long)(Duration * DurationScale);
            float linear = length <= 0 ? 1 : Math.Min(1, (Looper.MainLooper.UptimeMillis - startTime) / (float)length);
            SetFraction(linear);
            if (linear >= 1)
                Finish(run);
            else
                handler.PostDelayed(() => Frame(run, handler), FrameMillis);
        }

        void SetFraction(float linear)
        {
            // This stub has no SetInterpolator, so the curve is always accelerate-decelerate,
            // Android's default. For example, linear 0.25 gives cos(1.25π)/2 + 0.5 ≈ 0.146, and
            // linear 0.5 gives 0.5.
            AnimatedFraction = (float)(Math.Cos((linear + 1) * Math.PI) / 2 + 0.5);
            AnimatedValue = ValueAt(linear >= 1 ? 1 : AnimatedFraction);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            OnAnimated(AnimatedValue);
        }

        /// <summary>Applies the animated value (an object animator sets its target's property).</summary>
        protected virtual void OnAnimated(Java.Lang.Object value)
        {
        }

        Java.Lang.Object ValueAt(float fraction)
        {
            if (intValues != null && intValues.Length > 0)
            {
                var (from, to, local) = Segment(intValues.Length, fraction);
                if (evaluator != null)
                    return evaluator.Evaluate(local, intValues[from], intValues[to]);
                return (int)Math.Round(intValues[from] + (intValues[to] - intValues[from]) * local);
            }
            // Float values never go through an evaluator set with SetEvaluator; Android applies it
            // to values of any type.
            if (floatValues != null && floatValues.Length > 0)
            {
                var (from, to, local) = Segment(floatValues.Length, fraction);
                return floatValues[from] + (floatValues[to] - floatValues[from]) * local;
            }
            return 0f;
        }

        static (int From, int To, float Local) Segment(int count, float fraction)
        {
            if (count == 1)
                return (0, 0, 1);
            float position = fraction * (count - 1);
            int from = Math.Min(count - 2, (int)Math.Floor(position));
            return (from, from + 1, position - from);
        }

        void Finish(int run)
        {
            if (run != generation)
                return;
            generation++;
            IsRunning = false;
            IsStarted = false;
            NotifyEnd();
        }

        public override void Cancel()
        {
            if (!IsStarted)
                return;
            generation++;
            IsRunning = false;
            IsStarted = false;
            NotifyCancel();
            NotifyEnd();
        }

        /// <summary>Jumps to the end value and ends.</summary>
        public override void End()
        {
            if (!IsStarted)
            {
                IsStarted = true;
                OnStarting();
                NotifyStart();
            }
            SetFraction(1);
            Finish(generation);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }

    /// <summary>Animates a property of a view ("alpha", "translationX/Y", "scaleX/Y", "rotation", "textSize", "textColor").</summary>
    public class ObjectAnimator : ValueAnimator
    {
        Java.Lang.Object target;
        string propertyName;

        public Java.Lang.Object Target => target;

        public string PropertyName => propertyName;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { target = target, propertyName = propertyName };
            animator.SetFloatValues(values);
            return animator;
        }

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { target = target, propertyName = propertyName };
            animator.SetIntValues(values);
            return animator;
        }

        public override ValueAnimator SetDuration(long duration)
        {
            base.SetDuration(duration);
            return this;
        }

        /// <summary>A single value animates from the property's current value.</summary>
        protected override void OnStarting()
        {
            if (FloatValues?.Length == 1)
                SetFloatValues(Convert.ToSingle(Read()), FloatValues[0]);
            else if (IntValues?.Length == 1)
                SetIntValues(Convert.ToInt32(Read()), IntValues[0]);
        }

        /// <summary>
        /// Any other name throws here; Android finds a getter of that name on the target.
        /// </summary>
        object Read()
        {
            var view = target as View;
            return propertyName switch
            {
                "alpha" => view.Alpha,
                "translationX" => view.TranslationX,
                "translationY" => view.TranslationY,
                "scaleX" => view.ScaleX,
                "scaleY" => view.ScaleY,
                "rotation" => view.Rotation,
                "textSize" => ((TextView)view).TextSize,
                "textColor" => ((TextView)view).CurrentTextColor.ToArgb(),
                _ => throw new ArgumentException($"No property {propertyName} on {target?.GetType().Name}"),
            };
        }

        /// <summary>
        /// Any other property name is silently ignored; Android looks up a setter of that name on
        /// the target.
        /// </summary>
        protected override void OnAnimated(Java.Lang.Object value)
        {
            var view = target as View;
            switch (propertyName)
            {
                case "alpha": view.Alpha = (float)value; break;
                case "translationX": view.TranslationX = (float)value; break;
                case "translationY": view.TranslationY = (float)value; break;
                case "scaleX": view.ScaleX = (float)value; break;
                case "scaleY": view.ScaleY = (float)value; break;
                case "rotation": view.Rotation = (float)value; break;
                case "textSize": ((TextView)view).TextSize = (float)value; break;
                case "textColor": ((TextView)view).SetTextColor(new Android.Graphics.Color((int)value)); break;
            }
        }
    }

    /// <summary>Plays animators together or one after another (Play(a).With(b).After(c)).</summary>
    public class AnimatorSet : Animator
    {
        readonly Dictionary<Animator, List<Animator>> predecessors = new Dictionary<Animator, List<Animator>>();
        long? duration;
        HashSet<Animator> ended;
        int run;

        public override long Duration => duration ?? -1;

        IReadOnlyCollection<Animator> Nodes => predecessors.Keys;

        void Add(Animator animator)
        {
            if (!predecessors.ContainsKey(animator))
                predecessors[animator] = new List<Animator>();
        }

        public Builder Play(Animator animator)
        {
            Add(animator);
            return new Builder(this, animator);
        }

        public void PlayTogether(params Animator[] animators)
        {
            foreach (var animator in animators)
                Add(animator);
        }

        public void PlaySequentially(params Animator[] animators)
        {
            for (int index = 0; index < animators.Length; index++)
            {
                Add(animators[index]);
                if (index > 0)
                    predecessors[animators[index]].Add(animators[index - 1]);
            }
        }

        public AnimatorSet SetDuration(long milliseconds)
        {
            duration = milliseconds;
            return this;
        }

        /// <summary>
        /// The set's own StartDelay is never applied here; Android waits it out before starting the
        /// first children.
        /// </summary>
        public override void Start()
        {
            int current = ++run;
            IsStarted = true;
            IsRunning = true;
            ended = new HashSet<Animator>();
            NotifyStart();
            if (Nodes.Count == 0)
            {
                Complete(current);
                return;
            }
            foreach (var node in Nodes)
            {
                if (duration.HasValue && node is ValueAnimator valueAnimator)
                    valueAnimator.SetDuration(duration.Value);
                else if (duration.HasValue && node is AnimatorSet set)
                    set.SetDuration(duration.Value);
            }
            foreach (var node in Nodes.Where(node => predecessors[node].Count == 0).ToList())
                StartNode(node, current);
        }

        void StartNode(Animator node, int current)
        {
            EventHandler onEnd = null;
            onEnd = (sender, e) =>
            {
                node.AnimationEnd -= onEnd;
                if (current != run)
                    return;
                ended.Add(node);
                foreach (var next in Nodes.Where(candidate => !ended.Contains(candidate) && predecessors[candidate].Count > 0 && predecessors[candidate].Contains(node) && predecessors[candidate].All(ended.Contains)).ToList())
                    StartNode(next, current);
                if (ended.Count == Nodes.Count)
                    Complete(current);
            };
            node.AnimationEnd += onEnd;
            node.Start();
        }

        void Complete(int current)
        {
            if (current != run)
                return;
            IsRunning = false;
            IsStarted = false;
            NotifyEnd();
        }

        public override void Cancel()
        {
            if (!IsStarted)
                return;
            run++;
            foreach (var node in Nodes)
                node.Cancel();
            IsRunning = false;
            IsStarted = false;
            NotifyCancel();
            NotifyEnd();
        }

        public override void End()
        {
            run++;
            foreach (var node in Nodes)
                node.End();
            IsRunning = false;
            IsStarted = false;
            NotifyEnd();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AnimatorSet set;
            readonly Animator current;

            internal Builder(AnimatorSet set, Animator current)
            {
                this.set = set;
                this.current = current;
            }

            /// <summary>Starts the animator with the played one (after the same predecessors).</summary>
            public Builder With(Animator animator)
            {
                set.Add(animator);
                // This copies only the predecessors the played animator has at this call. So in
                // Play(a).With(b).After(c), b does not wait for c; in Android, b starts together
                // with a, after c.
                set.predecessors[animator].AddRange(set.predecessors[current]);
                return this;
            }

            /// <summary>The played animator starts when this one ends.</summary>
            public Builder After(Animator animator)
            {
                set.Add(animator);
                set.predecessors[current].Add(animator);
                return this;
            }

            /// <summary>This animator starts when the played one ends.</summary>
            public Builder Before(Animator animator)
            {
                set.Add(animator);
                set.predecessors[animator].Add(current);
                return this;
            }
        }
    }
}
