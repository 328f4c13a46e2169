/*
 * Describes the card detail screen: card number, last-update text, lock state, a balance split
 * into display parts and connection info. Its calls switch between canceled, locked, transaction
 * list, CVV and option states. Five calls cover the transaction list: first load, cached data,
 * fresh data, an error with no data, and cached data shown with an error.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ICardDetailView : IView
    {
        string CardNumber { get; set; }
        string LastUpdateLabel { get; set; }
        string LastUpdateDate { get; set; }
        bool IsLockedCard { get; set; }
        string LockedText { get; set; }
        /// <summary>
        /// The balance arrives as separate strings for symbol, integer digits, separator, decimals
        /// and currency.
        /// </summary>
        string AmountSymbol { get; set; }
        string AmountIntegers { get; set; }
        string AmountIntegerSeparator { get; set; }
        string AmountDecimals { get; set; }
        string AmountCurrency { get; set; }
        string TextColorString { get; set; }
        bool ShowLastConnection { get; set; }
        string UserConnection { get; set; }
        string LastConnection { get; set; }

        /// <summary>
        /// Takes a cancellation folio string for the view to display.
        /// </summary>
        void ShowCanceledCardView(string cancellationFolio);
        void ShowLockedView(string title, string message);
        void ShowTransactionListFirstTime();
        void ShowTransactionListFromCache(string lastUpdateString, IList<TransactionGroup> groupedTransactions);
        void ShowTransactionList(string lastUpdateString, IList<TransactionGroup> groupedTransactions);
        void ShowTransactionListError(string errorMessage, string imageName);
        /// <summary>
        /// Combines the cached-data arguments with the error message and image name, so data and
        /// error are shown in one call.
        /// </summary>
        void ShowTransactionListFromCacheWithError(string lastUpdateString, IList<TransactionGroup> groupedTransactions, string errorMessage, string imageName);
        void ShowMapButton();
        void ShowLockSwitch(bool show);
        void ShowBalance(bool show);
        void SetCardStatus(string statusColorString, string statusText);
        void ShowCardOption(ItemList option);
        void HideCardOptions();
        void ShowCvvSection();
        void ShowNectarStyle(List<string> cardImages);
        void HideCvvSection();
        void ShowLockedByAdministratorView(string title, string message);
        void SetIsFintech(bool isFintech);
        void ShowLandingPageButton();
        void SetColorAndTransparency(string colorString, float transparency);
        /// <summary>
        /// Takes the same color string and transparency pair as SetColorAndTransparency.
        /// </summary>
        void ShowPlasticlessIcon(string colorString, float transparency);
    }
}
