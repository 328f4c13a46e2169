/*
 * Card technology codes; Undefined (-1) and None (0) are distinct values.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardTechnology
    {
        Undefined = -1,
        None = 0,
        SmartPhysical = 1,
        NoCard = 2,
        LitersShipped = 3,
        VirtualTagNFC = 4,
        TagNFC = 5,
    }
}
