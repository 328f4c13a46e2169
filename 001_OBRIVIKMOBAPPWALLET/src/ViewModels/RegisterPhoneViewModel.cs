using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Register phone view model.
    /// </summary>
    public class RegisterPhoneViewModel : BaseViewModel
    {
        /// <summary>
        /// The country code parameter.
        /// </summary>
        public static readonly ushort PARAM_COUNTRY_CODE = 0;

        /// <summary>
        /// The user parameter.
        /// </summary>
        public static readonly ushort PARAM_USER;

        /// <summary>
        /// The number must have exactly this many digits; shorter or longer input keeps the add
        /// button disabled.
        /// </summary>
        const ushort PHONE_NUMBER_LENGTH = 10;

        /// <summary>
        /// The user.
        /// </summary>
        protected UserDto user;

        /// <summary>
        /// Gets or sets the view.
        /// </summary>

        /// <value>The view.</value>
        public IRegisterPhoneView View { get; set; }

        /// <summary>
        /// Gets the phone number change command.
        /// </summary>
        /// <value>The phone number change command.</value>
        public ICommand PhoneNumberChangeCommand { get => new Command(PhoneNumberValidation); }

        /// <summary>
        /// Gets the go to country side list command.
        /// </summary>
        /// <value>The go to country side list command.</value>
        public ICommand GoToCountrySideListCommand { get; private set; }

        /// <summary>
        /// Gets the save phone number command.
        /// </summary>
        /// <value>The save phone number command.</value>
        public ICommand AddPhoneNumberCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:OBRIVIK.MOB.APP.WALLET.ViewModels.RegisterPhoneViewModel"/> class.
        /// </summary>
        public RegisterPhoneViewModel()
        {
            GoToCountrySideListCommand = new Command(async () => await NavigationService.PushAsync(nameof(CountrySideListViewModel)));
            AddPhoneNumberCommand = new Command(async () => await RegisterPhoneNumberAsync());
        }

        /// <summary>
        /// Ons the view loaded.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // A copy is edited so the session user changes only once the server accepts the new
            // number.
            user = SessionService.User.Clone() ?? new UserDto();
            PhoneNumberValidation();
        }

        /// <summary>
        /// Navigateds the specified nav parameters.
        /// </summary>
        /// <param name="navParams">The nav parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            if (navParams != null)
            {
                CountryDto countryDto = navParams.GetValue<CountryDto>(PARAM_COUNTRY_CODE);
                if (countryDto != null)
                {
                    View.SetCountryCode(countryDto);
                }
            }
        }

        /// <summary>
        /// Registers the phone number async.
        /// </summary>
        /// <returns>The phone number async.</returns>
        public async Task RegisterPhoneNumberAsync()
        {
            await HudService.ShowProgressAsync();

            PhoneNumberDto updatedUserPhoneNumber = new PhoneNumberDto();
            // The copy is taken before the request and put back into the session on success.
            UserDto loggedUser = SessionService.User.Clone();

            updatedUserPhoneNumber.CountryCode = View.PhoneNumber.Country.CountrySide;
            updatedUserPhoneNumber.Number = View.PhoneNumber.Number;

            ApiResponse<PhoneNumberDto> response = await UserApiService.SetPhoneNumberAsync(updatedUserPhoneNumber, cancellationTokenSource);

            if (response.IsSuccess())
            {                
                SessionService.User = loggedUser;
                await NavigationService.SetRootAsync(nameof(ProfileViewModel));
            }
            else
            {
                // A code that is not numeric parses as 0, so only a numeric 101 shows its message.
                int.TryParse(response.Code, out int code);

                if (code == 101)
                {
                    View.SetError(response.ErrorMessage);
                }
                else
                {
                    // Both pops run on every other failure, leaving two screens back.
                    await NavigationService.PopAsync();
                    await NavigationService.PopAsync();
                }
            }

            await HudService.HideProgressAsync();
        }

        private void PhoneNumberValidation()
        {
            // A null number counts as invalid, because the null-conditional gives null and null is
            // not equal to 10.
            View.CanAddPhoneNumber = View.PhoneNumber.Number?.Length == PHONE_NUMBER_LENGTH;
        }
    }
}
