using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Adds a card by its number: the card preview takes the colour and image of the product the
    /// number belongs to. When the server asks for them, the expiry date and the CVV appear below;
    /// some numbers go on to a serial-number step in the same entry.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddCardActivity : BaseActivity<AddCardViewModel>, IAddCardView
    {
        #region Constants

        /// <summary>
        /// The longest number accepted: nineteen digits.
        /// </summary>
        const int CARD_NUMBER_MAX_LENGTH = 19;

        #endregion

        #region Fields

        ObrivikEntry cardNumberEntry;
        ObrivikEntry monthEntry;
        ObrivikEntry yearEntry;
        ObrivikEntry cvvEntry;
        ObrivikButton addCardButton;
        View expirationLayout;
        string productColorString;
        string balanceLayoutColorString;
        string productImageName;

        #endregion

        #region Properties

        public string ProductColorString
        {
            get => productColorString;
            set
            {
                productColorString = value;
                FindViewById(Resource.Id.cardView).SetRoundDrawable(value.ToColor(), 10, ColorsService.BaseLighten40.ToColor(), this);
            }
        }

        public string BalanceLayoutColorString
        {
            get => balanceLayoutColorString;
            set
            {
                balanceLayoutColorString = value;
                FindViewById(Resource.Id.balanceLayout).Background = value.ToColorDrawable();
            }
        }

        /// <summary>
        /// An empty name clears the product image.
        /// </summary>
        public string ProductImageName
        {
            get => productImageName;
            set
            {
                productImageName = value;
                FindViewById<ImageView>(Resource.Id.productImageView).Background = value.GetDrawable();
            }
        }

        /// <summary>
        /// The card number, or the serial number during the serial-number step.
        /// </summary>
        public string CardNumber { get => cardNumberEntry.Text; set => cardNumberEntry.Text = value; }

        public bool CanAddCard { get => addCardButton.Enabled; set => addCardButton.Enabled = value; }

        public bool ViewExpirationDateHidden
        {
            get => expirationLayout.Visibility != ViewStates.Visible;
            set => expirationLayout.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
        }

        public string MonthExpire { get => monthEntry.Text; set => monthEntry.Text = value; }

        public string YearExpire { get => yearEntry.Text; set => yearEntry.Text = value; }

        public string Cvv { get => cvvEntry.Text; set => cvvEntry.Text = value; }

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached first: the entries' handlers run the view model's commands.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_add_card, StringsService.AddCardViewTitle, Resource.Drawable.ic_back);

            expirationLayout = FindViewById(Resource.Id.expirationLayout);
            addCardButton = FindViewById<ObrivikButton>(Resource.Id.addCardButton);
            addCardButton.OnClickCommand = ViewModel.AddCardCommand;

            cardNumberEntry = FindViewById<ObrivikEntry>(Resource.Id.cardNumberEntry);
            cardNumberEntry.InputType = InputTypes.ClassNumber;
            cardNumberEntry.EditText.SetMaxLength(CARD_NUMBER_MAX_LENGTH);
            var cardNumberChangeCommand = ViewModel.CardNumberChangeCommand;
            cardNumberEntry.TextChanged += (s, e) => cardNumberChangeCommand.Execute(null);

            var expirationDateValidationCommand = ViewModel.ExpirationDateValidationCommand;
            monthEntry = InitExpirationEntry(Resource.Id.monthEntry, 2, expirationDateValidationCommand);
            yearEntry = InitExpirationEntry(Resource.Id.yearEntry, 2, expirationDateValidationCommand);
            cvvEntry = InitExpirationEntry(Resource.Id.cvvEntry, 3, expirationDateValidationCommand);
            cvvEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                if (CanAddCard)
                {
                    addCardButton.OnClickCommand.Execute(null);
                }
            };

            // The info command is created when the view model loads, after this method.
            FindViewById<ObrivikImageView>(Resource.Id.cvvInfoImageView).Click += (s, e) => ViewModel.ShowCvvInfoCommand?.Execute(null);
        }

        ObrivikEntry InitExpirationEntry(int entryId, int maxLength, System.Windows.Input.ICommand validationCommand)
        {
            var entry = FindViewById<ObrivikEntry>(entryId);
            entry.HideStatusView = true;
            entry.EditText.OnlyDigits();
            entry.EditText.SetMaxLength(maxLength);
            entry.TextChanged += (s, e) => validationCommand.Execute(null);
            return entry;
        }

        #endregion

        #region Serial number

        /// <summary>
        /// The entry empties and asks for the serial number of the card whose number was typed.
        /// </summary>
        public void GoToSerialNumber(CardDto card)
        {
            Title = StringsService.AddSerialNumber;
            cardNumberEntry.Placeholder = StringsService.AddSerialNumberPlaceHolder;
            cardNumberEntry.InputType = InputTypes.ClassText;
            cardNumberEntry.Text = string.Empty;
        }

        /// <summary>
        /// Back from the serial-number step: the entry shows the card's number again.
        /// </summary>
        public void ReturnTocardNumber(CardDto card)
        {
            Title = StringsService.AddCardViewTitle;
            cardNumberEntry.Placeholder = StringsService.AddCardViewCardNumber;
            cardNumberEntry.InputType = InputTypes.ClassNumber;
            cardNumberEntry.Text = card?.Number;
        }

        #endregion
    }
}
