namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// The state of an address.
    /// </summary>
    public class StateDto
    {
    }
}
