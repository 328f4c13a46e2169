namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Graphics;
    using Android.Views;

    /// <summary>
    /// Represents an outline provider to draw a rounded corner around the
    /// browser.
    /// </summary>
    public class InternalBrowserOutlineProvider : ViewOutlineProvider
    {
        #region Constants

        private const int CORNER_RADIUS = 20;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the radius for the corners in device independent pixels.
        /// </summary>
        public int CornerRadiusInDps { get; set; } = CORNER_RADIUS;
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void GetOutline(View view, Outline outline)
        {
            if (view is null || outline is null)
            {
                return;
            }

            var cornerRadius = Extensions.DpsToPixels(this.CornerRadiusInDps);
            // The outline is extended below the view by one radius, so only the top corners show
            // as rounded. For example, with 20 dp and a 100 px tall view at a density of 2, the
            // rectangle is 140 px tall with a 40 px radius.
            outline?.SetRoundRect(0, 0, view.Width, view.Height + cornerRadius, cornerRadius);
        }
        #endregion
    }
}
