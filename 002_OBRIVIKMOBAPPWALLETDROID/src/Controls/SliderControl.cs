/*
 * Adapts an Android SeekBar to the shared ISliderControl contract. MinValue, MaxValue and Value
 * read and write the bar's Min, Max and Progress directly, with no state of their own. Every
 * constructor calls Initialize, so each instance relays progress events as ValueChanged.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.Controls;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// Seek bar behind the app's ISliderControl; ValueChanged follows every progress change.
    /// </summary>
    public class SliderControl : SeekBar, ISliderControl
    {
        public int MinValue { get => Min; set => Min = value; }

        public int MaxValue { get => Max; set => Max = value; }

        public int Value { get => Progress; set => Progress = value; }

        public event EventHandler<EventArgs> ValueChanged;

        public SliderControl(Context context) : base(context)
        {
            Initialize();
        }

        public SliderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SliderControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SliderControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// The JNI constructor is used when a managed peer is made for an existing Java object, so
        /// it subscribes as well.
        /// </summary>
        public SliderControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Fires both for user drags and for code that sets Value, because the progress event's
            // fromUser flag is dropped; the sender is always this control.
            ProgressChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
