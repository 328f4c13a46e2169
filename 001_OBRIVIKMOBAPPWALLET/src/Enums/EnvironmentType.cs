/*
 * Environment kinds for the app, numbered implicitly from Dev at zero.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum EnvironmentType
    {
        Dev,
        DevFeatures,
        DevIntegration,
        HomoTicket,
        HomoTicketAlpha,
        Prod,
        Mock,
        HomoIntegration
    }
}
