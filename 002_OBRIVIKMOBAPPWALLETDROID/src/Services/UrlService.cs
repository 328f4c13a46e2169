/*
 * Opens links three ways: in an in-app browser drawn as a full-screen PopupWindow over the current
 * activity, in another app through a deep link, or in whatever app handles ACTION_VIEW. For the
 * in-app browser, LoadInAppAsync builds the views on the UI thread, nests content inside
 * mainLayout inside the popup, loads the URL and finishes only when the popup is dismissed. The
 * navigation service's IsNavigating flag is raised while the browser is open or a universal link
 * is launching, and lowered on dismissal, in CloseWebView or after a one-second wait.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Text;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

using static Android.Widget.LinearLayout;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public sealed class UrlService : IUrlService, IDisposable
    {
        #region Fields

        /// <summary>
        /// Horizontal spacing unit: the title gets half of it on the left and all of it on the
        /// right, and the back button is preceded by a spacer of half of it.
        /// </summary>
        private const int SPACING_IN_DPS = 16;
        private const int BAR_HEIGHT = 59;
        private const int ICON_SIZE = 24;

        private const int TITLE_FONT_SIZE_SP = 13;

        private readonly Color COLOR_TITLE = Color.Black;

        private readonly int CLOSE_ICON_ID = Resource.Drawable.ic_close;
        private readonly int BACK_ICON_ID = Resource.Drawable.ic_back_2;
        private readonly bool CAN_NAVIGATE = true;
        private readonly int FONT_ID = Resource.Font.montserrat_light;
        /// <summary>
        /// Top padding of mainLayout in dp; the strip it leaves is transparent.
        /// </summary>
        private readonly int TOP_PADDING_DP = 30;

        private LinearLayout content;

        private LinearLayout mainLayout;

        private PopupWindow optionspu;

        private LinearLayout actionBar;

        private InternalBrowser webView;

        private TextView title;

        /// <summary>
        /// Fixed title shown instead of the page URL; set by the titled overload, replaced by the
        /// app name on a load error, cleared by the error page's back action, and otherwise kept
        /// between calls.
        /// </summary>
        private string titleWindow;

        private ImageButton backButton;

        public static readonly string EXTRA_URL = "url";

        private static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();

        #endregion

        #region Properties

        public bool IsInAppWebViewOpen { get; set; }
        #endregion

        #region Methods


        /// <summary>
        /// Any earlier web view is disposed before a new one is built. The Init calls depend on
        /// this order: InitMainLayout adds content, InitPopUp wraps mainLayout, and InitActionBar
        /// creates the title and back button that the web view's page-finished callback updates.
        /// The returned task completes with false from DismissEvent, raised by the close button or
        /// CloseWebView.
        /// </summary>
        public async Task LoadInAppAsync(string link)
        {
            ServiceLocator.Get<INavigationService>().IsNavigating = true;
            var context = WalletApplication.CurrentActivity;
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            webView?.Dispose();
            WalletApplication.CurrentActivity.RunOnUiThread(() =>
            {
                InitContent();
                InitMainLayout();
                InitPopUp();
                InitActionBar(link);
                content.AddView(actionBar);

                // Divider of 1 dp between the bar and the page, in BaseLighten40.
                View view = new View(context);
                view.SetLinearLayoutParameters(LayoutParams.MatchParent, 1.DpsToPixels(context));
                view.Background = ColorsService.BaseLighten40.ToColorDrawable();
                content.AddView(view);

                InitWebView();
                webView.CanNavigateAction = linkAux => this.EvaluateLink(linkAux);

                webView.LoadUrl(link);
                content.AddView(webView);

                optionspu.ShowAtLocation(mainLayout, Android.Views.GravityFlags.Bottom, 0, 0);
                optionspu.DismissEvent += (s, e) =>
                {
                    webView?.Dispose();
                    tcs.SetResult(false);
                    ServiceLocator.Get<INavigationService>().IsNavigating = false;
                };

                webView.OnReceivedErrorEvent += WebView_OnReceivedErrorEvent;
            });
            await tcs.Task.ConfigureAwait(false);
        }

        public async Task LoadInAppAsync(string link, string title)
        {
            titleWindow = title;
            await LoadInAppAsync(link).ConfigureAwait(true);
        }

        /// <summary>
        /// Shows an error page titled with the app name; its back action clears titleWindow, so the
        /// earlier page shows its own URL again once it finishes loading, and goes back on the UI
        /// thread.
        /// </summary>
        private void WebView_OnReceivedErrorEvent(object sender, EventArgs e)
        {
            titleWindow = ServiceLocator.Get<IStringsService>().AppName;
            Action closeAction = new Action(() => CloseWebView());
            Action backAction = new Action(() =>
            {
                titleWindow = null;
                WalletApplication.CurrentActivity.RunOnUiThread(() => webView.GoBack());
            });
            webView.SetErrorPageWebView(closeAction, backAction);
        }

        /// <summary>
        /// Dismissing the popup raises DismissEvent, which completes the pending LoadInAppAsync
        /// task.
        /// </summary>
        public void CloseWebView()
        {
            WalletApplication.CurrentActivity.RunOnUiThread(() =>
            {
                optionspu.Dismiss();
                webView?.Dispose();
                ServiceLocator.Get<INavigationService>().IsNavigating = false;
            });
        }

        /// <summary>
        /// White sheet clipped to the outline from InternalBrowserOutlineProvider, with 20 dp
        /// elevation; holds the bar, divider and web view top to bottom.
        /// </summary>
        private void InitContent()
        {
            content = new LinearLayout(WalletApplication.CurrentActivity);
            content.SetLinearLayoutParameters(LayoutParams.MatchParent);
            content.Orientation = Orientation.Vertical;
            content.Background = ColorsService.White.ToColorDrawable();
            content.OutlineProvider = new InternalBrowserOutlineProvider();
            content.ClipToOutline = true;
            content.Elevation = 20.DpsToPixels(WalletApplication.CurrentActivity);
        }

        private void InitMainLayout()
        {
            mainLayout = new LinearLayout(WalletApplication.CurrentActivity);
            mainLayout.SetPadding(0, TOP_PADDING_DP.DpsToPixels(WalletApplication.CurrentActivity), 0, 0);
            mainLayout.Background = new ColorDrawable(Color.Transparent);
            mainLayout.SetClipToPadding(false);
            mainLayout.AddView(content);
        }

        private void InitPopUp()
        {
            // Fills the screen with a transparent background, so only content and its shadow are
            // drawn.
            optionspu = new PopupWindow(mainLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            optionspu.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            optionspu.AnimationStyle = Resource.Style.InternalBrowserAnimationStyle;
            optionspu.Focusable = true;
            optionspu.OutsideTouchable = false;
            optionspu.Update(0, 0, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        private void InitActionBar(string link)
        {
            var activity = WalletApplication.CurrentActivity;
            actionBar = new LinearLayout(activity);
            actionBar.SetLinearLayoutParameters(LayoutParams.MatchParent, BAR_HEIGHT.DpsToPixels(activity));
            actionBar.Orientation = Orientation.Horizontal;
            actionBar.Background = ColorsService.White.ToColorDrawable();
            actionBar.SetGravity(Android.Views.GravityFlags.CenterVertical);
            actionBar.SetPadding(SPACING_IN_DPS, 0, activity);

            actionBar.AddView(CLOSE_ICON_ID.AsImageButton(ICON_SIZE, ColorsService.Complementary.ToColor(),
                               () =>
                               {
                                   optionspu.Dismiss();
                                   webView?.Dispose();
                               }));

            // The back button starts with the lighter tint and is re-coloured only when a page
            // finishes loading.
            if (CAN_NAVIGATE)
            {
                backButton = BACK_ICON_ID.AsImageButton(ICON_SIZE, ColorsService.BaseLighten40.ToColor(), () => webView.GoBack());

                View space = new View(activity);
                space.SetLinearLayoutParameters((SPACING_IN_DPS / 2).DpsToPixels(activity));
                actionBar.AddView(space);
                actionBar.AddView(backButton);
            }

            title = new TextView(activity);
            title.SetLinearLayoutParameters(LayoutParams.WrapContent);
            title.TextAlignment = Android.Views.TextAlignment.Center;
            title.Ellipsize = TextUtils.TruncateAt.End;
            title.Text = link;
            title.SetSingleLine(true);
            title.SetTextColor(COLOR_TITLE);
            title.SetPadding(SPACING_IN_DPS.DpsToPixels(activity) / 2, 0, SPACING_IN_DPS.DpsToPixels(activity), 0);
            title.SetFont(FONT_ID, TITLE_FONT_SIZE_SP);
            actionBar.AddView(title);
        }

        private void InitWebView()
        {
            webView = new InternalBrowser(WalletApplication.CurrentActivity)
            {
                CanNavigate = CAN_NAVIGATE,
                OnPageFinishedAction = (urlFinished) =>
                {
                    // Shows titleWindow when set, otherwise the finished URL; the back button is
                    // enabled and darkened only when the web view has history.
                    title.Text = titleWindow ?? urlFinished;
                    backButton.Enabled = backButton.Enabled = webView.CanGoBack();
                    backButton.Background = BACK_ICON_ID.GetDrawable(backButton.Enabled ? ColorsService.BaseDarken70.ToColor() : ColorsService.BaseLighten40.ToColor());
                },
            };
            webView.SetLinearLayoutParameters(LayoutParams.MatchParent);
        }

        public void Dispose()
        {
            webView?.Dispose();
        }

        /// <summary>
        /// Null data returns at once without touching IsNavigating. The deep link is tried first;
        /// if starting it throws, data.Link opens in whatever app handles ACTION_VIEW. IsNavigating
        /// stays true for one second afterwards either way.
        /// </summary>
        public async Task LoadUniversalLinkAsync(UniversalLinkData data)
        {
            if (data == null)
            {
                return;
            }
            ServiceLocator.Get<INavigationService>().IsNavigating = true;

            if (!OpenDeepLink(data.AndroidPackageName, data.UniversalLink))
            {
                Intent intent = new Intent("android.intent.action.VIEW");
                intent.SetData(Android.Net.Uri.Parse(data.Link));
                WalletApplication.CurrentActivity.StartActivity(intent);
            }
            await Task.Delay(1000).ConfigureAwait(true);
            ServiceLocator.Get<INavigationService>().IsNavigating = false;
        }

        /// <summary>
        /// Targets the given package explicitly; Android throws ActivityNotFoundException when no
        /// activity there handles the URI, and any exception becomes false. NewTask starts the
        /// other app in its own task.
        /// </summary>
        private static bool OpenDeepLink(string package, string deepLink)
        {
            try
            {
                Intent intent = new Intent("android.intent.action.VIEW");
                intent.SetData(Android.Net.Uri.Parse(deepLink));
                intent.SetPackage(package);
                intent.AddFlags(ActivityFlags.NewTask);
                WalletApplication.CurrentActivity.StartActivity(intent);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the link to any app handling ACTION_VIEW for that URI, without touching
        /// IsNavigating.
        /// </summary>
        public void LoadInExternalBrowser(string link)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(link);
            Intent intent = new Intent(Intent.ActionView, uri);
            WalletApplication.CurrentActivity.StartActivity(intent);
        }

        #endregion
    }
}
