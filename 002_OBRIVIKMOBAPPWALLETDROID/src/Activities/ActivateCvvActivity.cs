/*
 * Collects a card number, expiration month and year, and a three-digit CVV, and exposes each
 * field's text, validation function and state to ActivateCvvViewModel through IActivateCvvView.
 * OnCreate registers the activity as the view model's View, sets the layout, then looks up and
 * wires each control. Every entry's StateChanged runs FieldsChangedCommand so the view model can
 * re-check the form. The month and year entries also re-evaluate each other. The card number entry
 * records its space-free text before each edit and hands the follow-up work to
 * CardNumberEntryAfterTextChanged.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class ActivateCvvActivity : BaseActivity<ActivateCvvViewModel>, IActivateCvvView
    {
        #region Constant
        /// <summary>
        /// SPACE and CARD_NUMBER_GROUP drive GetCardNumberWithSpaces, which inserts one space after
        /// every four digits.
        /// </summary>
        private const char SPACE = ' ';
        private const ushort CARD_NUMBER_GROUP = 4;
        private ObrivikEntry cardNumberEntry;
        private ObrivikEntry monthEntry;
        private ObrivikEntry yearEntry;
        private ObrivikEntry cvvEntry;
        private ObrivikButton requestCodeButton;
        private ObrivikLabel expirationErrorLabel;
        /// <summary>
        /// Holds the card number with spaces removed, as it stood just before the latest edit.
        /// BeforeTextChanged refreshes it on every change, and it starts empty.
        /// </summary>
        private string cardNumberPrev = string.Empty;
        private TextWatcher textWatcher;
        private WebView webView;
        #endregion
        #region Properties
        public string CardNumber
        {
            get => cardNumberEntry.Text;
            set => cardNumberEntry.Text = value;
        }

        public Func<string, ControlValidation> CardNumberValidation
        {
            get => cardNumberEntry.Validation;
            set => cardNumberEntry.Validation = value;
        }

        /// <summary>
        /// True only in the Success state, so a field that has not been evaluated yet reads as
        /// false, the same as an error.
        /// </summary>
        public bool IsCardNumberOk => cardNumberEntry.State == EntryState.Success;

        public string ExpirationMonth
        {
            get => monthEntry.Text;
            set => monthEntry.Text = value;
        }

        public Func<string, ControlValidation> ExpirationMonthValidation
        {
            get => monthEntry.Validation;
            set => monthEntry.Validation = value;
        }

        public bool IsExpirationMonthOk => monthEntry.State == EntryState.Success;

        public string ExpirationYear
        {
            get => yearEntry.Text;
            set => yearEntry.Text = value;
        }

        public Func<string, ControlValidation> ExpirationYearValidation
        {
            get => yearEntry.Validation;
            set => yearEntry.Validation = value;
        }

        public bool IsExpirationYearOk => yearEntry.State == EntryState.Success;

        public string Cvv
        {
            get => cvvEntry.Text;
            set => cvvEntry.Text = value;
        }

        public Func<string, ControlValidation> CvvValidation
        {
            get => cvvEntry.Validation;
            set => cvvEntry.Validation = value;
        }

        public bool IsCvvOk => cvvEntry.State == EntryState.Success;

        public bool CanRequestCode
        {
            get => requestCodeButton.Enabled;
            set => requestCodeButton.Enabled = value;
        }

        public string ExpirationDateError
        {
            get => expirationErrorLabel.Text;
            set => expirationErrorLabel.Text = value;
        }

        /// <summary>
        /// Checks for Error specifically, so this is not the negation of IsExpirationMonthOk. A
        /// month in any other non-success state is neither valid nor invalid here.
        /// </summary>
        public bool IsInvalidMonth => monthEntry.State == EntryState.Error;

        public bool IsInvalidYear => yearEntry.State == EntryState.Error;
        #endregion
        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is assigned before any control is looked up. The view model must not read
            // or set the field-backed properties until OnCreate returns, because until then those
            // fields are still null.
            ViewModel.View = this;

            SetContentView(Resource.Layout.activity_activate_cvv, StringsService.ActivateCvvViewTitle, Resource.Drawable.ic_back);

            // The editor-action lambdas refer to later entries and to requestCodeButton. They only
            // run on user input, so the lookups below finish before any of them can fire.
            InitCardNumberEntry();

            InitExpirationMonthEntry();

            InitExpirationYearEntry();

            InitCvvEntry();

            webView = FindViewById<WebView>(Resource.Id.webView);
            webView.SetBackgroundColor(Color.Transparent);
            webView.SetLayerType(LayerType.Software, new Paint());

            requestCodeButton = FindViewById<ObrivikButton>(Resource.Id.requestButton);
            expirationErrorLabel = FindViewById<ObrivikLabel>(Resource.Id.expirationErrorLabel);

            requestCodeButton.OnClickCommand = ViewModel.OnRequestCodeClicked;

            FindViewById<ObrivikImageView>(Resource.Id.cvvInfoImageView).Click += (s, e) => ViewModel.ShowCvvInfoCommand.Execute();
        }

        /// <summary>
        /// The message is loaded as HTML with no base URL, so markup in it is rendered rather than
        /// shown as text.
        /// </summary>
        public void ShowMessage(string message) => webView.LoadDataWithBaseURL(null, message, "text/html", "utf-8", null);

        private void InitCardNumberEntry()
        {
            cardNumberEntry = FindViewById<ObrivikEntry>(Resource.Id.cardNumberEntry);
            // The Done/Next key moves focus from the card number to the month, then to the year,
            // then to the CVV. On the CVV it submits.
            cardNumberEntry.EditorAction += (s, e) => monthEntry.RequestFocus();
            cardNumberEntry.HideStatusView = true;
            cardNumberEntry.EditText.SetFont(Resource.Font.montserrat_regular, 16);
            cardNumberEntry.AddRigthIcon(Extensions.GetDrawable(Resource.Drawable.ic_card_outlined, ColorsService.Complementary.ToColor()));
            cardNumberEntry.EditText.SetMaxLines(1);
            // Nineteen characters fit sixteen digits in groups of four plus three separating
            // spaces, for example "1234 5678 9012 3456".
            cardNumberEntry.EditText.SetMaxLength(19);
            cardNumberEntry.InputType = InputTypes.ClassNumber;
            cardNumberEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);


            textWatcher = new TextWatcher
            {
                BeforeTextChangedAction = (s, start, count, after) =>
                {
                    // Spaces are stripped here, so the after-change handler can compare plain
                    // digits regardless of the grouping shown.
                    cardNumberPrev = cardNumberEntry.Text.RemoveSpaces();
                },

                AfterTextChangedAction = s => CardNumberEntryAfterTextChanged()
            };

            cardNumberEntry.EditText.AddTextChangedListener(textWatcher);
        }

        private void InitExpirationMonthEntry()
        {
            monthEntry = FindViewById<ObrivikEntry>(Resource.Id.monthEntry);
            monthEntry.HidePlaceHolder = true;
            monthEntry.HideStatusView = true;
            monthEntry.EditText.OnlyDigits();
            monthEntry.EditText.SetMaxLines(1);
            monthEntry.EditText.SetMaxLength(2);
            monthEntry.EditorAction += (s, e) => yearEntry.RequestFocus();
            // The month and year are validated together as one date. A change in either one's
            // state makes the other run Evaluate again, so both reflect the combined check.
            monthEntry.StateChanged += (s, e) =>
            {
                ViewModel.FieldsChangedCommand.Execute(null);
                yearEntry.Evaluate();
            };
        }

        private void InitExpirationYearEntry()
        {
            yearEntry = FindViewById<ObrivikEntry>(Resource.Id.yearEntry);
            yearEntry.HidePlaceHolder = true;
            yearEntry.HideStatusView = true;
            yearEntry.EditText.OnlyDigits();
            yearEntry.EditText.SetMaxLines(1);
            yearEntry.EditText.SetMaxLength(2);
            yearEntry.EditorAction += (s, e) => cvvEntry.RequestFocus();
            yearEntry.StateChanged += (s, e) =>
            {
                ViewModel.FieldsChangedCommand.Execute(null);
                monthEntry.Evaluate();
            };
        }

        private void InitCvvEntry()
        {
            cvvEntry = FindViewById<ObrivikEntry>(Resource.Id.cvvEntry);
            cvvEntry.HideStatusView = true;
            cvvEntry.EditText.OnlyDigits();
            cvvEntry.EditText.SetMaxLines(1);
            cvvEntry.EditText.SetMaxLength(3);
            cvvEntry.EditorAction += (s, e) =>
            {
                // The keyboard's Done action closes the keyboard. It submits only when the button
                // is enabled, so this path is gated exactly like a button tap.
                HideKeyboard();
                if (requestCodeButton.Enabled)
                {
                    ViewModel.OnRequestCodeClicked.Execute(null);
                }
            };
            cvvEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
        }

        /// <summary>
        /// Builds the text one character at a time, placing a space before every index that is a
        /// multiple of four except index zero. For example, "123456789" becomes "1234 5678 9" and
        /// an empty string returns empty. The input is not stripped here, so it must contain digits
        /// only to be grouped correctly.
        /// </summary>
        private static string GetCardNumberWithSpaces(string cardNumber)
        {
            var buildText = string.Empty;

            for (var i = 0; i < cardNumber.Length; i++)
            {
                if (i != 0 && i % CARD_NUMBER_GROUP == 0)
                {
                    buildText += SPACE;
                }
                buildText += cardNumber[i];
            }

            return buildText;
        }
        #endregion
    }
}
