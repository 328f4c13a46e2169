namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A question of the cancel-account poll; IsSelected is the user's answer and stays on the device.
    /// </summary>
    public class QuestionDto
    {
        #region Properties

        public short Identifier { get; set; }

        public string Question { get; set; }

        public bool IsSelected { get; set; }

        #endregion
    }
}
