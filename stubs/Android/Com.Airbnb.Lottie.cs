// Stand-in for Com.Airbnb.Lottie (the Lottie Android binding): an animation view that draws nothing and
// "plays" at once: when its activity has resumed, its animator listeners get the start and then the end.
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Com.Airbnb.Lottie
{
    public class LottieAnimationView : ImageView
    {
        readonly List<Animator.IAnimatorListener> listeners = new List<Animator.IAnimatorListener>();

        public LottieAnimationView(Context context) : base(context)
        {
            PlayWhenResumed();
        }

        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            PlayWhenResumed();
        }

        public LottieAnimationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            PlayWhenResumed();
        }

        /// <summary>Whether the animation has played (start and end reported).</summary>
        public bool HasPlayed { get; private set; }

        public void AddAnimatorListener(Animator.IAnimatorListener listener) => listeners.Add(listener);

        public void RemoveAnimatorListener(Animator.IAnimatorListener listener) => listeners.Remove(listener);

        void PlayWhenResumed()
        {
            if (Context is AndroidX.Activity.ComponentActivity activity)
                activity.WhenResumed(Play);
            else
                Post(Play);
        }

        void Play()
        {
            if (HasPlayed)
                return;
            HasPlayed = true;
            var animator = ValueAnimator.OfFloat(0f, 1f);
            foreach (var listener in listeners.ToArray())
                listener.OnAnimationStart(animator);
            foreach (var listener in listeners.ToArray())
                listener.OnAnimationEnd(animator);
        }
    }
}
