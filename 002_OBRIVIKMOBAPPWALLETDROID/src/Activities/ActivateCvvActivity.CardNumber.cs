using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Card number formatting of the CVV activation screen: the entry always shows the digits in
    /// groups of four.
    /// </summary>
    public partial class ActivateCvvActivity
    {
        #region Methods

        /// <summary>
        /// Rewrites the card number with its spaces after each edit. Deleting only a space (the
        /// digits are the same as before the edit) also deletes the digit in front of it, since
        /// the space would otherwise come straight back. The rewrite raises this handler again,
        /// which then finds the text already formatted and stops.
        /// </summary>
        private void CardNumberEntryAfterTextChanged()
        {
            var text = cardNumberEntry.Text ?? string.Empty;
            var cardNumber = text.RemoveSpaces();
            var previousText = GetCardNumberWithSpaces(cardNumberPrev);

            if (cardNumber == cardNumberPrev && text.Length < previousText.Length)
            {
                var removedAt = 0;
                while (removedAt < text.Length && text[removedAt] == previousText[removedAt])
                {
                    removedAt++;
                }

                var digitsBefore = previousText.Substring(0, removedAt).RemoveSpaces().Length;
                if (digitsBefore > 0)
                {
                    cardNumber = cardNumber.Remove(digitsBefore - 1, 1);
                }
            }

            var cardNumberWithSpaces = GetCardNumberWithSpaces(cardNumber);
            if (text == cardNumberWithSpaces)
            {
                return;
            }

            cardNumberEntry.Text = cardNumberWithSpaces;
            cardNumberEntry.EditText.SetSelection(cardNumberWithSpaces.Length);
        }

        #endregion
    }
}
