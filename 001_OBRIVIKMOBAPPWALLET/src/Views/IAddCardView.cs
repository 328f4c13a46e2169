/*
 * Describes the add-card screen: colors as strings, a product image name, card number, expiration
 * month and year, CVV, and flags for enabling the add action and hiding the expiration fields.
 */
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IAddCardView : IView
    {
        string ProductColorString { get; set; }
        string BalanceLayoutColorString { get; set; }
        string ProductImageName { get; set; }
        string CardNumber { get; set; }
        bool CanAddCard { get; set; }
        /// <summary>
        /// Both navigation calls take a CardDto, so the card is passed along with each call.
        /// </summary>
        void GoToSerialNumber(CardDto card);
        void ReturnTocardNumber(CardDto card);
        bool ViewExpirationDateHidden { get; set; }
        string MonthExpire { get; set; }
        string YearExpire { get; set; }
        string Cvv { get; set; }
    }
}
