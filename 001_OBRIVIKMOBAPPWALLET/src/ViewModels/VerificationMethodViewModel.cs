using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Verification method view model.
    /// </summary>
    public class VerificationMethodViewModel : BaseViewModel
    {
        /// <summary>
        /// The email parameter.
        /// </summary>
        public static readonly ushort PARAM_EMAIL = 0;
        /// <summary>
        /// The success action.
        /// </summary>
        public static readonly ushort PARAM_SUCCESS_ACTION = 1;

        private UserDto user;
        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <remarks>
        /// The view.
        /// </remarks>
        public IVerificationMethodView View { get; set; }

        /// <summary>
        /// Gets the verification method list.
        /// </summary>
        /// <value>The verification method list.</value>
        public IList<VerificationMethodDto> VerificationMethodList { get; set; }

        /// <summary>
        /// Gets the request secure code command.
        /// </summary>
        /// <value>The request secure code command.</value>
        public ICommand RequestSecureCodeCommand { get => new Command(async () => await RequestSecureCodeAsync()); }

        /// <summary>
        /// Navigateds the specified nav parameters.
        /// </summary>
        /// <param name="navParams">The nav parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                // The user object is read under the email key; it must hold MfaMethods before the
                // view builds its list.
                user = navParams.GetValue<UserDto>(PARAM_EMAIL);
                VerificationMethodList = user.MfaMethods;
                // The list property is set first because the view builds its entries from it.
                View.CreateMethodsList();
            }
        }

        /// <summary>
        /// Requests the secure code async.
        /// </summary>
        /// <returns>The secure code async.</returns>
        public async Task RequestSecureCodeAsync()
        {
            // The lambda parameter hides the field, so the confirmation runs on whatever user the
            // base method passes in.
            await RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.VerificationAccount, (UserDto user) =>
            user.ConfirmUserAccountSecureCode(cancellationTokenSource));
        }
    }
}
