namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;

    using Java.Lang;

    using System;

    /// <summary>
    /// Represents a listener to to check when a view is touched.
    /// </summary>
    public class OnTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTouchListener"/> class.
        /// </summary>
        /// <param name="onTouched">The action to be executed.</param>
        public OnTouchListener(Action<View, MotionEvent> onTouched)
        {
            this.OnTouched = onTouched;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the action to be executed.
        /// </summary>
        public Action<View, MotionEvent> OnTouched { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public bool OnTouch(View v, MotionEvent e)
        {
            // The action is invoked without a null check, so it must be set before any touch
            // arrives.
            this.OnTouched(v, e);

            // The touch is never consumed, so click and scroll handling on the view still receive
            // the event.
            return false;
        }
        #endregion
    }
}
