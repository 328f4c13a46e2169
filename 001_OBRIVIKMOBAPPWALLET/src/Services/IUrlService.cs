/*
 * Declares opening links in an in-app web view, from universal link data or in an external
 * browser, and closing the in-app view.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IUrlService
    {
        bool IsInAppWebViewOpen { get; set; }
        Task LoadInAppAsync(string link);
        Task LoadInAppAsync(string link, string title);
        Task LoadUniversalLinkAsync(UniversalLinkData data);
        void LoadInExternalBrowser(string link);
        void CloseWebView();
    }
}
