using System;
using System.Windows.Input;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.VectorDrawable.Graphics.Drawable;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// Checkable view that shows its state by swapping between two animated vector drawables on its
    /// background and playing them.
    /// </summary>
    public class ToggleButton : View, ICheckableControl
    {
        private bool isChecked;
        private AnimatedVectorDrawableCompat toogleOffToOn;
        private AnimatedVectorDrawableCompat toogleOnToOff;

        public bool Checked
        {
            get { return this.isChecked; }
            set { this.TrySetChecked(value); }
        }

        public ICommand OnClickCommand { get; set; }
        public ICommand OnTapCommand { get; set; }
        public event EventHandler<EventArgs> CheckedChanged;

        /// <summary>
        /// The checked value is applied after the chained constructor has already picked and
        /// started the background animation, so the animation is switched to match Checked.
        /// </summary>
        public ToggleButton(Context context, bool isChecked)
            : this(context)
        {
            this.Checked = isChecked;
        }

        public ToggleButton(Context context) : base(context)
        {
            this.Initialize(null);
        }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(attrs);
        }

        public ToggleButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.Initialize(attrs);
        }

        public ToggleButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.Initialize(attrs);
        }

        public ToggleButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.Initialize(null);
        }

        /// <summary>
        /// Runs from every constructor; attrs is null for code-created and JNI-wrapped instances,
        /// so those start unchecked unless another constructor overrides it.
        /// </summary>
        private void Initialize(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                // Styled attributes must be recycled once read, hence the finally block below; the
                // current field value is the fallback when the attribute is absent.
                var styledAttributes = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ToggleButton, 0, 0);
                if (styledAttributes != null)
                {
                    try
                    {
                        // Read boolean attributes
                        this.isChecked = styledAttributes.GetBoolean(Resource.Styleable.ToggleButton_checked, this.isChecked);
                    }
                    finally
                    {
                        // Styled attributes are not longer needed
                        styledAttributes.Recycle();
                    }
                }
            }

            // Load the animations when view is ready
            this.toogleOffToOn = AnimatedVectorDrawableCompat.Create(Context, Resource.Drawable.toggle_off_to_on);
            // Both drawables are created once per view and reused on every toggle, so a restart
            // replays the same instance.
            this.toogleOnToOff = AnimatedVectorDrawableCompat.Create(Context, Resource.Drawable.toggle_on_to_off);

            // Put the animation on the Background
            AnimatedVectorDrawableCompat toggleAnimation = this.isChecked ? this.toogleOffToOn : this.toogleOnToOff;

            // Set the animation visible
            this.Background = toggleAnimation;

            // Start animation
            toggleAnimation.Start();

            // Set the on click to the Toggle Button set on the native code
            this.Click += (s, e) => {
                // Clicking only runs the command and does not flip the state; the command owner is
                // expected to call Invert or set Checked.
                this.OnClickCommand?.Execute(this);
            };
        }

        /// <summary>
        /// Does nothing when the value is unchanged, so CheckedChanged fires only on a real change;
        /// the field is updated before the event so handlers read the new value.
        /// </summary>
        private void TrySetChecked(bool newValue)
        {
            try
            {
                // Check if the new value is different from the previous one
                if (this.isChecked != newValue)
                {

                    // Select the animation
                    AnimatedVectorDrawableCompat toggleAnimation = newValue ? this.toogleOffToOn : this.toogleOnToOff;

                    // Set the animation visible
                    this.Background = toggleAnimation;

                    // Start animation
                    toggleAnimation.Start();

                    // Modify the value
                    this.isChecked = newValue;

                    // Raise an event so it can be implemented by clients
                    this.CheckedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                // Any failure is tracked and swallowed, which can leave the background switched
                // while isChecked still holds the old value.
                exception.Track();
            }
        }

        /// <summary>
        /// Returns the state after flipping, for example true when it was false.
        /// </summary>
        public bool Invert()
        {
            this.Checked = !this.Checked;

            return this.Checked;
        }
    }
}
