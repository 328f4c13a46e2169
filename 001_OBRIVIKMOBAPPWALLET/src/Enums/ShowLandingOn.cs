/*
 * Places where a landing can be shown: card, map, configuration or CVV.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ShowLandingOn
    {
        Card,
        Map,
        Configuration,
        CVV
    }
}
