/*
 * Fleet card technology codes; Digital is zero, the default value.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardTechnologyFleet
    {
        Digital = 0,
        Physical = 1,
        Tag = 2,
    }
}
