/*
 * Describes a CVV screen with the card's number and color, last-update text and a balance split
 * into symbol, integers, separator, decimals and currency. It also holds a countdown given as text
 * and as a float progress value.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ICvvView : IView
    {
        string CardColorString { get; set; }
        string CardNumber { get; set; }
        string LastUpdateLabel { get; set; }
        string LastUpdateDate { get; set; }
        string AmountSymbol { get; set; }
        string AmountIntegers { get; set; }
        string AmountIntegerSeparator { get; set; }
        string AmountDecimals { get; set; }
        string AmountCurrency { get; set; }
        string TextColorString { get; set; }
        string DoneButtonText { get; set; }
        string Cvv { get; set; }
        string TimeCountdown { get; set; }
        float ProgressCountdown { get; set; }
        string CvvCaducity { get; set; }

        /// <summary>
        /// Three calls switch the screen between loading, a shown CVV and an expired CVV.
        /// </summary>
        void ShowLoadingSection();
        void ShowCvvSection();
        void ShowExpiredCvvSection();
    }
}
