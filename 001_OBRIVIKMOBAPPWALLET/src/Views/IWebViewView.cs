/*
 * Describes an in-app web page with URL loading, back navigation, a back icon change and a
 * Func<string, bool> navigation check.
 */
using System;
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IWebViewView : IView
    {
        Func<string, bool> CanNavigateAction { get; set; }

        void LoadUrl(Uri url);

        bool CanGoBack();

        void GoBack();

        void ChangeBackButtonIcon(string imageName);
    }
}
