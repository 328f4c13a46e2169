/*
 * Shows a checked or unchecked image, tinted Primary when checked and Base when not. A click runs
 * OnTapCommand, raises CheckedChanged, then repaints from the current Checked value. OnClick does
 * not change Checked itself, so the new image depends on what the command or the event handlers
 * set. Setting Checked or calling Invert does not repaint until the next click.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.VectorDrawable.Graphics.Drawable;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikCheckBox : ImageView, ICheckableControl
    {
        static IColorsService ColorsService
        {
            get => OBRIVIK.MOB.APP.WALLET.Services.ServiceLocator.Get<IColorsService>();
        }

        public bool Checked { get; set; }
        public ICommand OnTapCommand { get; set; }
        public event EventHandler<EventArgs> CheckedChanged;

        /// <summary>
        /// Flips Checked and returns the new value, without repainting.
        /// </summary>
        public bool Invert()
        {
            Checked = !Checked;
            return Checked;
        }

        public ObrivikCheckBox(Context context) : base(context)
        {
            Initialize();
        }
        public ObrivikCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public ObrivikCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }
        public ObrivikCheckBox(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }
        public ObrivikCheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        void Initialize()
        {
            // Every constructor ends here, so each instance has the click handler and an initial
            // unchecked image.
            this.Click += OnClick;
            UpdateView();
        }

        void OnClick(object sender, EventArgs eventArgs)
        {
            // The command runs before the event, and both run before the repaint, so a change
            // either of them makes to Checked shows right away.
            OnTapCommand?.Execute(null);
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            UpdateView();
        }

        private void UpdateView()
        {
            var drawableId = Checked ? Resource.Drawable.checkbox_selected_blue : Resource.Drawable.checkbox_unselected;
            var color = Checked ? ColorsService.Primary : ColorsService.Base;
            this.SetImageDrawable(drawableId.GetDrawable(color.ToColor()));
        }
    }
}
