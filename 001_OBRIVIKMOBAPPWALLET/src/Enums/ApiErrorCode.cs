namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    /// <summary>
    /// Server codes of a failed password change, compared as ints with ApiResponse.Code; they
    /// are the codes handled the same way elsewhere (wrong password, 24-hour lock, timed lock).
    /// </summary>
    public enum ApiErrorCode
    {
        CodeOutOfAttempts = ErrorCodePassword.ErrorWrongPassword,
        IpBlocked30Minutes = ErrorCodePassword.ErrorCodeTiedGenerateDay,
        ErrorBlockChange = ErrorCodePassword.ErrorCodeLockedTime
    }
}
