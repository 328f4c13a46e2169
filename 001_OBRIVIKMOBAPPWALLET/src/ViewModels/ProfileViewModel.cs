/*
 * Lets a logged-in user edit first name, last name and date of birth, with the email shown. On
 * push, the session user is loaded into the view. Every field change copies the view into a
 * working user and enables Continue only when both names validate and one of the three editable
 * fields differs from the session user. Updating sends the working user to the API. On success the
 * new values are written into a clone of the session user, stored back in the session, and the
 * view is reloaded.
 */
using System;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Working copy built from the view fields. It is created in OnViewLoaded and must exist
        /// before any field change is processed.
        /// </summary>
        protected UserDto user;

        public IProfileView View { get; set; }

        public ICommand FieldsChangedCommand { get; private set; }

        public ICommand ContinueCommand { get; private set; }

        public ProfileViewModel()
        {
            FieldsChangedCommand = new Command(OnFieldsChanged);
            ContinueCommand = new Command(async () => await UpdateAsync());
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            user = new UserDto();
            View.FirstNameValidation = (x) => new ControlValidation(x.IsValidName(), Strings.RegisterViewFirstNameInvalid);
            View.LastNameValidation = (x) => new ControlValidation(x.IsValidName(), Strings.RegisterViewLastNameInvalid);
            // The date validator reports to the view, but it is not part of the Continue condition
            // below.
            View.DateOfBirthValidation = ValidateDateOfBirth;
            View.Title = Strings.ProfileViewTitle;
            // Evaluated once so Continue starts disabled until data is loaded and edited.
            OnFieldsChanged();
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                LoadData();
            }
        }

        private void LoadData()
        {
            // The session user is read through Clone, and the view is filled from that clone.
            UserDto loggedUser = SessionService.User.Clone();
            View.FirstName = loggedUser.Name;
            View.LastName = loggedUser.SurNameFather;
            View.DateOfBirth = loggedUser.DateOfBirth;
            View.Email = loggedUser.Email;
            OnFieldsChanged();
        }

        private void OnFieldsChanged()
        {
            user.Name = View.FirstName;
            user.SurNameFather = View.LastName;
            user.DateOfBirth = View.DateOfBirth;
            user.Email = View.Email;

            // Only the name validators and the change check gate Continue.
            View.CanContinue = View.IsFirstNameOk && View.IsLastNameOk && VerifyHasDataChanged();
        }

        private bool VerifyHasDataChanged() 
        {
            UserDto loggedUser = SessionService.User.Clone();

            // Email is not compared, so an email change alone does not enable Continue.
            return  user.Name != loggedUser.Name
                       || user.SurNameFather != loggedUser.SurNameFather
                       || !user.DateOfBirth.IsSameDate(loggedUser.DateOfBirth);
        }

        public async System.Threading.Tasks.Task UpdateAsync()
        {
            await HudService.ShowProgressAsync();

            UserDto loggedUser = SessionService.User.Clone();

            if (loggedUser == null)
                return;

            // The identifier comes from the session, because the working user holds only view
            // fields.
            user.Identifier = loggedUser.Identifier;

            var response = await UserApiService.UpdateProfileAsync(user, cancellationTokenSource);
                        
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                await HudService.ShowSuccessAsync(Strings.ProfileUpdateSuccess);
                
                // Only the three edited fields are copied, so the session user's other values,
                // including email, stay as they were.
                loggedUser.Name = user.Name;
                loggedUser.SurNameFather = user.SurNameFather;
                loggedUser.DateOfBirth = user.DateOfBirth;

                SessionService.User = loggedUser;

                // Reloading makes the view match the saved session user, so the change check turns
                // false and Continue disables.
                LoadData();
            }
            else
            {
                await HandleErrorAsync(response, async () => await UpdateAsync());
            }

            // Reached after both branches, so progress is hidden again after error handling too.
            await HudService.HideProgressAsync();
        }

        public static ControlValidation ValidateDateOfBirth(DateTime? date)
        {
            string result;

            // The first failing check wins: a well-formed date of a minor gets the minimum-age
            // message. The result is valid only when the message is empty.
            if (!date.IsDateOfBirthValid())
            {
                result = Strings.RegisterViewDateOfBirthInvalid;
            }
            else if (!date.IsDateOfBirthOfAnAdult())
            {
                result = Strings.RegisterViewMinimumAge;
            }
            else
            {
                result = string.Empty;
            }
            
            return new ControlValidation(string.IsNullOrWhiteSpace(result), result);
        }
    }
}
