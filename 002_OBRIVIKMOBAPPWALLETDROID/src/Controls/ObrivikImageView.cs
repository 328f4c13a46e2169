/*
 * An image view that, when inflated from XML, takes its background from a drawable resource named
 * in the svg attribute. That drawable can be tinted with a colour looked up by key in
 * IColorsService. Instances created in code get no background from this class.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikImageView : ImageView
    {
        public ObrivikImageView(Context context) : base(context)
        {
            Initialize(null);
        }
        public ObrivikImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public ObrivikImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(attrs);
        }
        public ObrivikImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }
        public ObrivikImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        private void Initialize(IAttributeSet attrs)
        {
            // Nothing happens without attributes, and the TypedArray is recycled in finally even
            // if a lookup throws.
            if (attrs != null)
            {
                var attributes = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ObrivikImageView, 0, 0);
                if (attributes != null)
                {
                    try
                    {
                        SetBackground(attributes);
                    }
                    finally
                    {
                        attributes.Recycle();
                    }
                }
            }
        }

        private void SetBackground(TypedArray array)
        {
            // A resource id of 0 means the svg attribute is absent, which leaves the background
            // untouched. The drawable goes to Background rather than the image source.
            var resourceId = array.GetResourceId(Resource.Styleable.ObrivikImageView_svg, 0);
            if (resourceId != 0)
            {
                var tintFromService = array.GetString(Resource.Styleable.ObrivikImageView_tintColorFromService);
                // A missing or empty tint key keeps the drawable's own colours.
                if (tintFromService != null && !string.IsNullOrEmpty(tintFromService))
                {
                    var tint = ServiceLocator.Get<IColorsService>().GetValue(tintFromService).ToColor();
                    Background = Extensions.GetDrawable(resourceId, tint);
                }
                else
                {
                    Background = Extensions.GetDrawable(resourceId);
                }
            }
        }
    }
}
