using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Card cancel alert parameters
    /// </summary>
    public class CardCancelAlertParameters
    {
        #region Properties

        /// <summary>
        /// Gets or sets the title text
        /// </summary>
        /// <value>The title text.</value>
        public string TitleText { get; set; }

        /// <summary>
        /// Gets or sets the title text color
        /// </summary>
        /// <value>The title text color.</value>
        public string TitleTextColor { get; set; }

        /// <summary>
        /// Gets or sets the title text size
        /// </summary>
        /// <value>The title text size.</value>
        public int TitleTextSize { get; set; }

        /// <summary>
        /// Gets or sets the name of the image
        /// </summary>
        /// <value>The name of the image.</value>
        public string ImageName { get; set; }

        /// <summary>
        /// Gets or sets the explanation text
        /// </summary>
        /// <value>The explanation text.</value>
        public string ExplanationText { get; set; }

        /// <summary>
        /// Gets or sets the indications text
        /// </summary>
        /// <value>The indications text.</value>
        public string IndicationsText { get; set; }

        /// <summary>
        /// Gets or sets the reason placeholder
        /// </summary>
        /// <value>The reason placeholder.</value>
        public string ReasonPlaceholder { get; set; }

        /// <summary>
        /// Gets or sets the reasons
        /// </summary>
        /// <value>The reasons.</value>
        public IList<string> Reasons { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text
        /// </summary>
        /// <value>The cancel button text.</value>
        public string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the accept button text
        /// </summary>
        /// <value>The accept button text.</value>
        public string AcceptButtonText { get; set; }

        #endregion
    }
}
