using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// A frame whose children are clipped to the outline of a mask drawable, for example a
    /// rounded shape around an image.
    /// </summary>
    public class MaskableFrameLayout : FrameLayout
    {
        #region View Constructors
        public MaskableFrameLayout(Context context) : base(context) { }
        public MaskableFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaskableFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public MaskableFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public MaskableFrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        #endregion

        /// <summary>
        /// The mask becomes the background, and its outline clips what the children draw.
        /// </summary>
        public void SetDrawableMaskId(int drawableId)
        {
            Background = ContextCompat.GetDrawable(Context, drawableId);
            OutlineProvider = ViewOutlineProvider.Background;
            ClipToOutline = true;
        }
    }
}
