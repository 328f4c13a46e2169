namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    /// <summary>
    /// Server codes for one-time code and password errors; HandleRequireMfa handles 450 and 451 on
    /// their own.
    /// </summary>
    public enum ErrorCodePassword
    {
        ErrorCodeTiedGenerateDay = 450, // cuenta bloqueada por 24H
        ErrorCodeLockedTime = 451, // codigo bloqueado
        ErrorCodeExpired = 452, // codigo vencido
        ErrorCodeInvalid = 453, // codigo invalido
        ErrorWithoutGenerateCode = 454, // primero debe generar un codigo
        ErrorWrongPassword = 10001 // contraseña invalida
    }
}
