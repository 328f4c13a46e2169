/*
 * Adapts the AndroidX animated-vector end callback to a plain .NET delegate: when an animation
 * ends, the base handler runs first, then the stored action if one is set.
 */
using Android.Graphics.Drawables;
using AndroidX.VectorDrawable.Graphics.Drawable;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class AnimatedVectorCallback : Animatable2CompatAnimationCallback
    {
        public Action OnAnimationEndAction { get; set; }

        public AnimatedVectorCallback(Action onAnimationEndAction)
        {
            OnAnimationEndAction = onAnimationEndAction;
        }

        public override void OnAnimationEnd(Drawable drawable)
        {
            base.OnAnimationEnd(drawable);
            OnAnimationEndAction?.Invoke();
        }
    }
}
