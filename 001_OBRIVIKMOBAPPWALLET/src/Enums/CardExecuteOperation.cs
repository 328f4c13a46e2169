/*
 * Operation codes for card requests to the middleware; values are explicit and have gaps, so a
 * member's position does not give its number.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardExecuteOperation
    {
        //MIDDLEWARE
        GetCardList = 0,
        AddCard = 1,
        RemoveCard = 2,
        LockCard = 4,
        UnlockCard = 5,
        CancelCard = 6,
        ActivateCard = 9,
        ReorderedCards = 15,
        GenerateEcomponentUri = 16,
    }
}
