namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The reply to a user operation.
    /// </summary>
    public class UserExecuteResponse : BaseResponse
    {
        #region Properties

        /// <summary>
        /// A missing Success reads as false.
        /// </summary>
        public new bool Success
        {
            get => base.Success ?? false;
            set => base.Success = value;
        }

        public UserDto User { get; set; }

        public bool WithPassword { get; set; }

        public bool ItIsVirtualCard { get; set; }

        public bool ExistsRating { get; set; }

        public RatingDto RatingExists { get; set; }

        #endregion
    }
}
