namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A way to receive a verification code, as offered to the user.
    /// </summary>
    public class VerificationMethodDto
    {
        #region Properties

        public string Icon { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        #endregion
    }
}
