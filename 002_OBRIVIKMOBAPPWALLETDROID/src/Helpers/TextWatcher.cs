namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Text;

    using Java.Lang;

    using System;

    /// <summary>
    /// Represents a listener for listening to text change events.
    /// </summary>
    public class TextWatcher : Java.Lang.Object, ITextWatcher
    {
        #region Properties

        /// <summary>
        /// Gets or sets an action that is executed before text changed.
        /// </summary>
        public Action<ICharSequence, int, int, int> BeforeTextChangedAction { get; set; }

        /// <summary>
        /// Gets or sets an action that is executed when text changed.
        /// </summary>
        public Action<ICharSequence, int, int, int> OnTextChangedAction { get; set; }

        /// <summary>
        /// Gets or sets an action that is executed after text changed.
        /// </summary>
        public Action<IEditable> AfterTextChangedAction { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public void AfterTextChanged(IEditable s)
        {
            // Each callback is optional, and unset actions are skipped.
            this.AfterTextChangedAction?.Invoke(s);
        }

        /// <inheritdoc/>
        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
            this.BeforeTextChangedAction?.Invoke(s, start, count, after);
        }

        /// <inheritdoc/>
        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            this.OnTextChangedAction?.Invoke(s, start, before, count);
        }
        #endregion
    }
}
