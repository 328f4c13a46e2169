namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Whether the legal terms are active.
    /// </summary>
    public class ActivateLegalRequest : BaseRequest
    {
    }
}
