/*
 * Describes a login page that loads a link, closes with a result string, supports back navigation
 * and takes a Func<string, bool> navigation check.
 */
using System;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ILoginAppleView : IView
    {
        Func<string, bool> CanNavigateAction { get; set; }

        void LoadAppleLogin(string link);

        void CloseAppleLogin(string result);

        bool CanGoBack();

        void GoBack();
    }
}
