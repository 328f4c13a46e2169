// Stand-in for Android.Graphics.Drawables (Mono.Android): drawables keep what they are given (colour, tint,
// bounds, the resource file they come from) and draw nothing.
using System;
using System.IO;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>The resource name (e.g. "ic_back") when the drawable was loaded from a resource file.</summary>
        public string ResourceName { get; internal set; }

        public ColorFilter ColorFilter { get; private set; }

        public ColorStateList TintList { get; private set; }

        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual Drawable Mutate() => this;

        public void InvalidateSelf()
        {
        }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public virtual void SetTintList(ColorStateList tint) => TintList = tint;

        public void SetTint(int tintColor) => SetTintList(ColorStateList.ValueOf(new Color(tintColor)));

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>The drawable of a resource file: its class follows the root element (vector, shape...) or the image.</summary>
        internal static Drawable FromResourceFile(string path)
        {
            Drawable drawable;
            if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                string root = System.Xml.Linq.XDocument.Load(path).Root.Name.LocalName;
                drawable = root switch
                {
                    "vector" => new VectorDrawable(),
                    "animated-vector" => new AnimatedVectorDrawable(),
                    "shape" => new GradientDrawable(),
                    "selector" => new StateListDrawable(),
                    "layer-list" => new LayerDrawable(),
                    _ => new Drawable(),
                };
            }
            else
                drawable = new BitmapDrawable();
            drawable.ResourceName = System.IO.Path.GetFileNameWithoutExtension(path);
            return drawable;
        }

        public override string ToString() => GetType().Name + (ResourceName == null ? string.Empty : " " + ResourceName);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => "ColorDrawable " + Color;
    }

    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }
        public ColorStateList Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public ColorStateList StrokeColor { get; private set; }

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetColor(ColorStateList color) => Color = color;

        public void SetColor(int argb) => Color = ColorStateList.ValueOf(new Color(argb));

        public void SetStroke(int width, ColorStateList color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    public class VectorDrawable : Drawable
    {
    }

    public class AnimatedVectorDrawable : Drawable
    {
    }

    public class BitmapDrawable : Drawable
    {
    }

    public class StateListDrawable : Drawable
    {
    }

    public class LayerDrawable : Drawable
    {
    }
}
