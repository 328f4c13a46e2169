/*
 * Bottom sheet that offers Facebook or Apple sign-in and reports the choice as a
 * UserExecuteOperation on Tcs. A button command sets the matching value and dismisses. A cancel
 * reports Login instead, and Tcs is cleared after the first outcome.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Google.Android.Material.BottomSheet;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Fragments
{
    class LoginOptionsBottomFragment : BottomSheetDialogFragment
    {
        public TaskCompletionSource<UserExecuteOperation> Tcs { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater is null)
            {
                return null;
            }

            var view = inflater.Inflate(Resource.Layout.fragment_login_options_bottom_modal, container, false);

            var facebookButton = view.FindViewById<ObrivikButton>(Resource.Id.facebookButton);
            var appleButton = view.FindViewById<ObrivikButton>(Resource.Id.appleButton);

            // The buttons run these commands from their click handler before their fade animation
            // starts.
            facebookButton.OnClickCommand = new Command(() => DismissWithResult(UserExecuteOperation.ConnectWithFacebook));
            appleButton.OnClickCommand = new Command(() => DismissWithResult(UserExecuteOperation.ConnectWithApple));

            return view;
        }

        void DismissWithResult(UserExecuteOperation result)
        {
            // Tcs is cleared before Dismiss, so an OnCancel arriving later finds it null and sets
            // nothing.
            Tcs?.SetResult(result);
            Tcs = null;
            Dismiss();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // No option was chosen: the caller runs neither command and the sign-in form stays.
            Tcs?.TrySetResult(UserExecuteOperation.Login);
            Tcs = null;
        }
    }
}
