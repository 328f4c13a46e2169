/*
 * Service error codes for card activation and add-card failures; HandleErrorAddCardFactory maps
 * the three add-card block codes 2210, 2214 and 2216 to handlers.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ApiServiceErrorCode
    {
        //ACTIVATE CARD
        AddCardActivateElmevia = 5,
        AddCardActivateExpirationDate = 2207,
        AddCardActivateExpirationDateInvalidDate = 3002,
        AddCardActivateExpense = 10022,
        
        AddCardErrorBlockAccount = 2210,
        AddCardErrorAnotherUserBlockCard = 2214,
        AddCardErrorWrongExpirationDateOrCvv = 2215,
        AddCardErrorManyTriesBlock = 2216,

    }
}
