/*
 * A linear layout that paints itself a rounded, optionally bordered background. Its colours are
 * given as IColorsService keys, and its radius and border width as XML dimensions. Initialize
 * reads the attributes into the fields, then calls SetRoundDrawable once, so the background is
 * built only at construction.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikLinearLayout : LinearLayout
    {
        /// <summary>
        /// Pixel values read from GetDimension; both stay 0 when no attributes are given.
        /// </summary>
        private int cornerRadius;
        private int border;
        /// <summary>
        /// Starts transparent and changes only when a border colour key is supplied.
        /// </summary>
        private Android.Graphics.Color borderColor = Android.Graphics.Color.Transparent;

        public ObrivikLinearLayout(Context context) : base(context)
        {
            Initialize(null);
        }
        public ObrivikLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public ObrivikLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(attrs);
        }
        public ObrivikLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }
        public ObrivikLinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        private void Initialize(IAttributeSet attrs)
        {
            var colors = ServiceLocator.Get<IColorsService>();
            // White applies only when no attributes are given. With attributes, a missing
            // background key gives Transparent instead.
            var backColor = colors.White.ToColor();
            if (attrs != null)
            {
                var attributes = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ObrivikLinearLayout, 0, 0);
                if (attributes != null)
                {
                    try
                    {
                        var backColorFromService = attributes?.GetString(Resource.Styleable.ObrivikLinearLayout_background_color_from_service);
                        backColor = backColorFromService != null && !string.IsNullOrEmpty(backColorFromService) ? colors.GetValue(backColorFromService).ToColor() : Android.Graphics.Color.Transparent;

                        var borderColorFromService = attributes?.GetString(Resource.Styleable.ObrivikLinearLayout_border_color_from_service);
                        borderColor = borderColorFromService != null && !string.IsNullOrEmpty(borderColorFromService) ? colors.GetValue(borderColorFromService).ToColor() : Android.Graphics.Color.Transparent;

                        // GetDimension converts dp or sp to pixels, and the cast drops the
                        // fraction, so 2.6 px becomes 2.
                        cornerRadius = (int)attributes.GetDimension(Resource.Styleable.ObrivikLinearLayout_cornerRadius, 0);
                        border = (int)attributes.GetDimension(Resource.Styleable.ObrivikLinearLayout_border, 0);
                    }
                    finally
                    {
                        attributes.Recycle();
                    }
                }
            }
            // Runs on every construction path, so an instance created in code still gets a white
            // fill with 0 radius and no visible border.
            this.SetRoundDrawable(backColor, cornerRadius, borderColor, border);
        }
    }
}
