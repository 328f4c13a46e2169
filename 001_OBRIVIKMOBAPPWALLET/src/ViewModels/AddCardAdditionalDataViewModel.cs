/*
 * Collects an employee number and a date of birth to activate a card. When the screen is pushed,
 * Navigated takes the card and pops right away if none came with it. OnViewLoaded sets the title,
 * hands the two static validators to the view and sets the continue state. The continue command
 * builds a new CardDto from the card's number and product and calls ActivateCardAsync with the
 * entered data. On success it shows a confirmation and resets the root to HomeViewModel, passing
 * the result under PARAM_CARD_LIST_CHANGED.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class AddCardAdditionalDataViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_CARD = 0;

        private CardDto card;
        public IAddCardAditionalDataView View { get; set; }

        /// <summary>
        /// Each property getter below returns a new Command instance.
        /// </summary>
        public static ICommand ShowEmployeeNumberInfoCommand
        {
            get
            {
                return new Command(async () => await HudService.ShowAlertAsync(string.Empty, Strings.ActivateBanorteCardEmployeeNumberImgInfo, Strings.ActivateCvvViewCvvContinue));
            }
        }

        public ICommand FieldsChangedCommand
        {
            get
            {
                return new Command(OnFieldsChanged);
            }
        }

        public ICommand ContinueCommand
        {
            get
            {
                return new Command(async () => await ActivateBankCardAsync());
            }
        }

        public async Task ActivateBankCardAsync()
        {
            await HudService.ShowProgressAsync();

            CardDto ccard = new CardDto(card?.Number) { ProductNullable = card?.Product };
            UserDto user = new UserDto { EmployerNumber = View?.EmployeeNumber, DateOfBirth = View?.DateOfBirth };
            var response = await ccard.ActivateCardAsync(user, cancellationTokenSource);
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();

                await HudService.ShowSuccessAsync(Strings.AddCardViewCardAdded);

                await NavigationService.SetRootAsync(nameof(HomeViewModel), HomeViewModel.PARAM_CARD_LIST_CHANGED, response.Result);
            }
            else
            {
                // A numeric error code is reclassified as IncorrectDataError before
                // HandleErrorAsync runs. The retry action passed to it does nothing.
                if (int.TryParse(response.Code, out _))
                {
                    response.Type = Enums.ApiResponseType.IncorrectDataError;
                }
                await HandleErrorAsync(response, () => { return; });
            }

            // Also reached after the success path.
            await HudService.HideProgressAsync();
        }

        public void OnFieldsChanged()
        {
            // Continue is allowed only when the view reports both the date of birth and the
            // employee number as valid.
            View.CanContinue = View.IsDateOfBirthOk && View.IsEmployeeNumberOk;
        }
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.Title = Strings.ActivateBanorteCardTitle;
            View.EmployeeNumberValidation = ValidateEmployeeNumber;
            View.DateOfBirthValidation = ValidateDateOfBirth;

            OnFieldsChanged();
        }
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            if (navParams != null && navParams.IsPushed())
            {
                card = navParams.GetValue<CardDto>(PARAM_CARD);
                if (card == null)
                {
                    NavigationService.Pop();
                }
            }
        }

        /// <summary>
        /// An empty or whitespace-only number produces the validation message. The result is valid
        /// exactly when that message is empty.
        /// </summary>
        public static ControlValidation ValidateEmployeeNumber(string number)
        {
            string msg = string.Empty;

            if (string.IsNullOrWhiteSpace(number))
            {
                msg = Strings.ActivateBanorteCardEnployeeNumberValidation;
            }

            return new ControlValidation(string.IsNullOrWhiteSpace(msg), msg);
        }

        /// <summary>
        /// Validity is checked before adulthood, so the first check that fails supplies the
        /// message; a date that passes both gives an empty message and counts as valid.
        /// </summary>
        public static ControlValidation ValidateDateOfBirth(DateTime? date)
        {
            string msg;
            if (!DateTimeExtensions.IsDateOfBirthValid(date))
            {
                msg = Strings.RegisterViewDateOfBirthInvalid;
            }
            else if (!DateTimeExtensions.IsDateOfBirthOfAnAdult(date))
            {
                msg = Strings.RegisterViewMinimumAge;
            }
            else
            {
                msg = string.Empty;
            }
            return new ControlValidation(string.IsNullOrWhiteSpace(msg), msg);
        }
    }
}
