namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Holds a validation result together with the message to show when the check fails.
    /// </summary>
    public class ControlValidation
    {
        /// <summary>
        /// Gets or sets the validation
        /// </summary>
        /// <value>The validation.</value>
        public bool Validation { get; set; }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        public ControlValidation()
        {

        }

        /// <summary>
        /// The message is stored as given, whatever the validation value is.
        /// </summary>
        public ControlValidation(bool validation, string message)
        {
            Validation = validation;
            Message = message;
        }
    }
}
