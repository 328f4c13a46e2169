/*
 * Card issuer codes; Bonos, AbarrotesTotales and SelvoFen alias PRIVARIA, TorraVel and CardBus.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardFactory
    {
        Undefined = -1,
        TorraVel = 1,
        PRIVARIA = 4,
        JalvaVia = 70,
        Fensarix = 71,
        GobiernoFederal = 9,
        CardBus = 8,
        Bonos = PRIVARIA,
        AbarrotesTotales = TorraVel,
        SelvoFen = CardBus
    }
}
