namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Color resource
    /// </summary>
    public class ColorResource
    {
        #region Properties

        /// <summary>
        /// Gets or sets the light.
        /// </summary>
        /// <value>
        /// The light.
        /// </value>
        public string Light { get; set; }

        /// <summary>
        /// Gets or sets the dark.
        /// </summary>
        /// <value>
        /// The dark.
        /// </value>
        public string Dark { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorResource"/> class.
        /// </summary>
        public ColorResource() : this(string.Empty, string.Empty)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorResource"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        public ColorResource(string color) : this(color, color)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorResource"/> class.
        /// </summary>
        /// <param name="light">The light.</param>
        /// <param name="dark">The dark.</param>
        public ColorResource(string light, string dark)
        {
            // The one-argument constructor passes the same color for both light and dark themes.
            // The parameterless one uses empty strings for both.
            Light = light;
            Dark = dark;
        }

        #endregion
    }
}
