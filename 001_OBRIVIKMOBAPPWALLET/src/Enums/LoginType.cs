namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    /// <summary>
    /// How the user signs in, sent as an int.
    /// </summary>
    public enum LoginType
    {
        Email,
        FaceBook
    }
}
