// Stand-in for AndroidX.VectorDrawable (Xamarin.AndroidX.VectorDrawable and .Animated): vector drawables
// loaded from the app's resources. Create throws for a resource that is not a vector drawable; the app falls
// back to other loaders on that. Animations keep their drawable and draw nothing.
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.VectorDrawable.Graphics.Drawable
{
    public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        VectorDrawableCompat()
        {
        }

        /// <summary>The vector drawable of a resource; throws Resources.NotFoundException when the resource is missing or not a &lt;vector&gt;.</summary>
        public static VectorDrawableCompat Create(Resources res, int resId, Resources.Theme theme)
        {
            var drawable = res.GetDrawable(resId, theme);
            if (!(drawable is Android.Graphics.Drawables.VectorDrawable))
                throw new Resources.NotFoundException($"Resource ID #0x{resId:x} is not a vector drawable");
            return new VectorDrawableCompat { ResourceName = drawable.ResourceName };
        }
    }

    public class AnimatedVectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        AnimatedVectorDrawableCompat()
        {
        }

        /// <summary>Times Start was called.</summary>
        public int StartCount { get; private set; }

        /// <summary>The animated vector drawable of a resource, or null when it is not an &lt;animated-vector&gt;.</summary>
        public static AnimatedVectorDrawableCompat Create(Context context, int resId)
        {
            var drawable = context.Resources.GetDrawable(resId, context.Theme);
            return drawable is AnimatedVectorDrawable ? new AnimatedVectorDrawableCompat { ResourceName = drawable.ResourceName } : null;
        }

        public void Start() => StartCount++;
    }

    public abstract class Animatable2CompatAnimationCallback : Java.Lang.Object
    {
        public virtual void OnAnimationStart(Android.Graphics.Drawables.Drawable drawable)
        {
        }

        public virtual void OnAnimationEnd(Android.Graphics.Drawables.Drawable drawable)
        {
        }
    }
}
