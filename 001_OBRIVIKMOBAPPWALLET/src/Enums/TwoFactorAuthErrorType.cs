namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    /// <summary>
    /// Server codes of a locked one-time code, compared as text with ApiResponse.Code.
    /// </summary>
    public static class TwoFactorAuthErrorType
    {
        public const int LockedUser = (int)ErrorCodePassword.ErrorCodeTiedGenerateDay;
        public const int ReintentsUserTimeRemaining = (int)ErrorCodePassword.ErrorCodeLockedTime;
    }
}
