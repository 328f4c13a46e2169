using System.Collections.Generic;
using System.Windows.Input;

using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

using OBRIVIK.MOB.APP.WALLET.DROID.Services;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Base of every navigated screen: owns the view model and runs its lifecycle, draws the
    /// toolbar (title, left button, right icon or text button) above the screen's own layout and
    /// tells the navigation service when the screen has loaded or has been destroyed.
    /// </summary>
    public class BaseActivity<VM> : AppCompatActivity
        where VM : BaseViewModel, new()
    {
        #region Fields

        /// <summary>
        /// The left toolbar button; screens may replace its Background to change the icon.
        /// </summary>
        protected View closeButton;

        private TextView titleLabel;
        private ImageView rightImageButton;
        private TextView rightTextButton;

        private ICommand leftCommand;
        private ICommand rightCommand;

        /// <summary>
        /// OnViewLoaded and the push Navigated run only on the first resume.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// The pop parameters already handed to the view model, so a later resume that is not a
        /// pop (for example coming back from the settings screen) does not hand them again.
        /// </summary>
        private NavigationParameters deliveredPopParameters;

        #endregion

        #region Properties

        public VM ViewModel { get; private set; }

        protected static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();

        protected static IStringsService StringsService => ServiceLocator.Get<IStringsService>();

        /// <summary>
        /// Shown in the toolbar title label once the content view is set; view models set it
        /// through IView.Title.
        /// </summary>
        public new string Title
        {
            get => titleLabel?.Text ?? base.Title;
            set
            {
                base.Title = value;
                if (titleLabel != null)
                {
                    titleLabel.Text = value;
                }
            }
        }

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Created before the subclass's OnCreate body runs, which attaches itself as the view.
            ViewModel = new VM();
        }

        /// <summary>
        /// The first resume loads the view model with the push parameters; a resume that follows a
        /// pop hands it the pop parameters. The navigation task read on entry is completed on exit,
        /// so a navigation started by the view model in these hooks keeps its own task.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            var navigationTask = WalletApplication.NavigationTask;

            if (!isLoaded)
            {
                isLoaded = true;
                NavigationService.NavParamsDic.TryGetValue(GetType(), out var pushParameters);
                ViewModel.OnViewLoaded();
                ViewModel.Navigated(pushParameters);
            }
            else
            {
                var popParameters = ServiceLocator.Get<INavigationService>().NavigationParameters;
                if (popParameters != null && !popParameters.IsPushed() && popParameters != deliveredPopParameters)
                {
                    deliveredPopParameters = popParameters;
                    ViewModel.Navigated(popParameters);
                }
            }

            ViewModel.OnViewAppearing();
            navigationTask?.TrySetResult(true);
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OnViewDisappearing();
        }

        /// <summary>
        /// A pop waits for the closed screen to be destroyed before it returns.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.Dispose();
            WalletApplication.NavigationTask?.TrySetResult(true);
        }

        /// <summary>
        /// The hardware back key does what the screen's back command does, never a plain Finish.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.OnBackCommand?.Execute(null);
        }

        /// <summary>
        /// Every touch restarts the session's inactivity countdown.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            ServiceLocator.Get<ISessionService>().OnUserInteraction();
            return base.DispatchTouchEvent(ev);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            WalletApplication.OnRequestPermissionsResultAction?.Invoke(requestCode, permissions, grantResults);
        }

        #endregion

        #region Content

        /// <summary>
        /// Sets the screen's layout under a toolbar with the given title and no left button.
        /// </summary>
        public void SetContentView(int layoutResId, string title)
        {
            base.SetContentView(Resource.Layout.activity_base);

            titleLabel = FindViewById<TextView>(Resource.Id.toolbarTitleLabel);
            closeButton = FindViewById(Resource.Id.toolbarCloseButton);
            rightImageButton = FindViewById<ImageView>(Resource.Id.toolbarRightImageButton);
            rightTextButton = FindViewById<TextView>(Resource.Id.toolbarRightTextButton);

            // Each button keeps a single handler that runs whatever command it holds at tap time;
            // the left one falls back to the view model's back command.
            closeButton.Click += (s, e) => (leftCommand ?? ViewModel.OnBackCommand)?.Execute(null);
            rightImageButton.Click += (s, e) => rightCommand?.Execute(null);
            rightTextButton.Click += (s, e) => rightCommand?.Execute(null);

            Title = title;

            LayoutInflater.From(this).Inflate(layoutResId, FindViewById<FrameLayout>(Resource.Id.contentFrame), true);
        }

        /// <summary>
        /// Sets the screen's layout under a toolbar with the given title and a left button (back or
        /// close icon) that runs the view model's back command.
        /// </summary>
        public void SetContentView(int layoutResId, string title, int leftIconDrawableId)
        {
            SetContentView(layoutResId, title);
            InitializeLeftButton(leftIconDrawableId, null);
        }

        /// <summary>
        /// A null command makes the left button run the view model's back command.
        /// </summary>
        public void InitializeLeftButton(int drawableId, ICommand command)
        {
            leftCommand = command;
            closeButton.Background = drawableId.GetDrawable(ColorsService.Complementary.ToColor());
            closeButton.Visibility = ViewStates.Visible;
        }

        public void InitializeRightButton(int drawableId, ICommand command)
        {
            InitializeRightButton(drawableId, command, ColorsService.Complementary);
        }

        /// <summary>
        /// Shows the right icon button tinted with the given colour and hides the right text
        /// button.
        /// </summary>
        public void InitializeRightButton(int drawableId, ICommand command, string colorString)
        {
            rightCommand = command;
            rightImageButton.SetImageDrawable(drawableId.GetDrawable(colorString.ToColor()));
            rightImageButton.Visibility = ViewStates.Visible;
            rightTextButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows the right text button and hides the right icon button.
        /// </summary>
        public void InitializeRightTextButton(string text, ICommand command)
        {
            rightCommand = command;
            rightTextButton.Text = text;
            rightTextButton.SetTextColor(ColorsService.Complementary.ToColor());
            rightTextButton.Visibility = ViewStates.Visible;
            rightImageButton.Visibility = ViewStates.Gone;
        }

        public void HideKeyboard()
        {
            Extensions.HideKeyboard(this);
        }

        #endregion
    }
}
