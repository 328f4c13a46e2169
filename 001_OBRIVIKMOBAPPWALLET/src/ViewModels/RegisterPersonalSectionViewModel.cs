using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Register prsonal section view model.
    /// </summary>
    public class RegisterPersonalSectionViewModel : BaseViewModel
    {
        /// <summary>
        /// The user.
        /// </summary>
        protected UserDto user;

        /// <summary>
        /// Gets or sets the view.
        /// </summary>

        /// <value>The view.</value>
        public IRegisterPersonalSectionView View { get; set; }

        /// <summary>
        /// Gets the fields changed command.
        /// </summary>
        /// <value>The fields changed command.</value>
        public ICommand FieldsChangedCommand { get; private set; }

        /// <summary>
        /// Gets the register command.
        /// </summary>
        /// <value>The register command.</value>
        public ICommand ContinueCommand { get; private set; }

        /// <summary>
        /// Gets the terms and conditions command.
        /// </summary>
        /// <value>The terms and conditions command.</value>
        public ICommand TermsAndConditionsCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:OBRIVIK.MOB.APP.WALLET.ViewModels.RegisterPersonalSectionViewModel"/> class.
        /// </summary>
        public RegisterPersonalSectionViewModel()
        {
            // Re-evaluated on every field edit and on the consent checkbox, so the continue button
            // and the user's name fields always follow the current view values.
            FieldsChangedCommand = new Command(OnFieldsChanged);
            ContinueCommand = new Command(async () => await RegisterAsync());
            // Returns the edited user to the email step under its own key, so names typed here
            // survive going back.
            OnBackCommand = new Command(async () => await NavigationService.PopAsync(RegisterEmailSectionViewModel.PARAM_USER, user));
            TermsAndConditionsCommand = new Command(async () => await ServiceLocator.Get<IUrlService>().LoadInAppAsync(Environment.NoticeOfPrivacy));
        }

        /// <summary>
        /// Ons the view loaded.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.FirstNameValidation = x => new ControlValidation(x.IsValidName(), Strings.RegisterViewFirstNameInvalid);
            View.LastNameValidation = x => new ControlValidation(x.IsValidName(), Strings.RegisterViewLastNameInvalid);
            View.TermsAndConditionsText = Strings.NoticeOfPrivacyLabel;
            View.TermsAndConditionsLink = Strings.NoticeOfPrivacyLink;

            // Ticking or unticking the privacy consent re-runs the same check as the name fields;
            // without it the continue button would not react to the checkbox.
            View.TermsAndConditionsCheck.SetDefaultCommand(OnFieldsChanged);

            View.Title = Strings.RegisterPersonalSectionView;
        }

        /// <summary>
        /// Navigateds the specified nav parameters.
        /// </summary>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                // The current user is passed as the default, so a navigation without the key keeps
                // the user already held instead of clearing it.
                user = navParams.GetValue<UserDto>(RegisterEmailSectionViewModel.PARAM_USER, user);
                // With no user there is nothing to fill or register, so the screen leaves without
                // awaiting the pop.
                if (user == null)
                {
                    NavigationService.PopAsync().GetAwaiter();
                    return;
                }

                View.FirstName = user.Name ?? string.Empty;
                View.LastName = user.SurNameFather ?? string.Empty;
                // Runs after both names are copied into the view, so the button state reflects the
                // restored values instead of empty fields.
                OnFieldsChanged();
            }
        }

        /// <summary>
        /// Relies on a user being set by Navigated; called earlier, the assignments below would
        /// throw on a null user.
        /// </summary>
        private void OnFieldsChanged()
        {
            View.CanContinue = View.IsFirstNameOk && View.IsLastNameOk && View.TermsAndConditionsCheck.Checked;

            user.Name = View.FirstName;
            user.SurNameFather = View.LastName;
        }

        /// <summary>
        /// Registers the user async.
        /// </summary>
        /// <returns>The register task.</returns>
        public async Task RegisterAsync()
        {
            // Stops quietly when any required field is missing, with no message shown and no
            // analytics event sent.
            if (!IsValidModelForRegister(user))
            {
                return;
            }

            AnalyticsService.SendRegisterRequestEvent();

            await RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.Register, _ => user.ConfirmUserAccountSecureCode(cancellationTokenSource));
        }

        /// <summary>
        /// Every predicate must pass; the null check comes first so the others never read a null
        /// user, because Any stops at the first failing predicate.
        /// </summary>
        private static bool IsValidModelForRegister(UserDto user)
        {
            var predicates = new Predicate<UserDto>[]
            {
                x => x != null,
                x => !string.IsNullOrEmpty(x.Email),
                x => !string.IsNullOrEmpty(x.Password),
                x => !string.IsNullOrEmpty(x.Name),
                x => !string.IsNullOrEmpty(x.SurNameFather)
            };

            return !predicates.Any(x => !x(user));
        }
    }
}
