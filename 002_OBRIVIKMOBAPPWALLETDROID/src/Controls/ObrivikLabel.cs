/*
 * A text view whose text and text colour can be given in XML as keys, which are resolved through
 * IStringsService and IColorsService when the view is inflated.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikLabel : TextView
    {
        public ObrivikLabel(Context context) : base(context)
        {
            Initialize(null);
        }
        public ObrivikLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public ObrivikLabel(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(attrs);
        }
        public ObrivikLabel(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }
        public ObrivikLabel(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        private void Initialize(IAttributeSet attrs)
        {

            // Each lookup runs only when its attribute is present; a missing attribute leaves the
            // TextView's own text or colour.
            if (attrs != null)
            {
                var attributes = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ObrivikLabel, 0, 0);
                if (attributes != null)
                {
                    try
                    {
                        var textFromService = attributes.GetString(Resource.Styleable.ObrivikLabel_text_from_service);
                        // Only null is checked here, so an attribute with an empty value is still
                        // passed to the service.
                        if (textFromService != null)
                        {
                            Text = ServiceLocator.Get<IStringsService>().GetValue(textFromService);
                        }

                        var textColorFromService = attributes.GetString(Resource.Styleable.ObrivikLabel_text_color_from_service);
                        if (textColorFromService != null)
                        {
                            SetTextColor(ServiceLocator.Get<IColorsService>().GetValue(textColorFromService).ToColor());
                        }
                    }
                    finally
                    {
                        // Recycled in finally so the TypedArray is returned even if a service
                        // lookup throws.
                        attributes.Recycle();
                    }
                }
            }
        }
    }
}
