namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Graphics;
    using Android.Views;

    /// <summary>
    /// Represents an outline provider to create a custom rounded corner.
    /// </summary>
    public class RoundedCornerViewOutlineProvider : ViewOutlineProvider
    {
        #region Fields

        private readonly int radius;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RoundedCornerViewOutlineProvider"/> class.
        /// </summary>
        /// <param name="radius">Radius for the corners.</param>
        public RoundedCornerViewOutlineProvider(int radius)
        {
            this.radius = radius;
        }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void GetOutline(View view, Outline outline)
        {
            if (view is null || outline is null)
            {
                return;
            }

            // The radius is in pixels as given, with no density conversion, unlike the browser
            // outline, which takes dp.
            outline.SetRoundRect(0, 0, view.Width, view.Height, this.radius);
            // Clipping is switched on here, so the child content is cut to the rounded shape
            // whenever the outline is requested.
            view.ClipToOutline = true;
        }
        #endregion
    }
}
