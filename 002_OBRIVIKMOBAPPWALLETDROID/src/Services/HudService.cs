/*
 * Shows the app's modal UI on Android: a progress overlay, alerts, yes/no questions, single-choice
 * lists, a timed success screen, an image-with-explanation card, a card-cancellation reason
 * picker, a password prompt, a folio display and toasts. Most public methods build a dialog,
 * either from a layout resource or from views created in code, show it, and then await a
 * TaskCompletionSource that a button handler completes after dismissing the dialog, so callers
 * resume only once the user has closed it. Only the progress dialog is kept as instance state:
 * ShowProgressAsync creates it and records its activity, HideProgressAsync dismisses it and clears
 * the field, and Dispose releases whatever is left. All sizes are dp constants that are converted
 * to pixels against the current activity each time they are read.
 */
using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using OBRIVIK.MOB.APP.WALLET.Enums;
    using OBRIVIK.MOB.APP.WALLET.Models;
    using OBRIVIK.MOB.APP.WALLET.Services;

    /// <summary>
    /// Only the progress dialog and its launching activity are per-instance; every other dialog is
    /// local to the call that shows it, and every static helper reads the current activity on
    /// demand.
    /// </summary>
    public sealed class HudService : IHudService, IDisposable
    {
        /// <summary>
        /// These dp constants are read only through the pixel properties below, never as raw pixel
        /// values.
        /// </summary>
        const int ALERT_WIDTH_DPS = 280;
        const int ALERT_RADIUS_DPS = 8;
        const int SPACE_DPS = 16;
        const int FONT_SIZE = 16;
        const int BUTTON_HEIGHT_DPS = 40;
        /// <summary>
        /// Null means no progress dialog is being tracked. ShowProgressAsync creates one only while
        /// this is null, and HideProgressAsync resets it to null.
        /// </summary>
        Dialog progressDialog;
        /// <summary>
        /// The activity that was current when the progress dialog was requested. HideProgressAsync
        /// checks whether it has been destroyed before it dismisses the dialog.
        /// </summary>
        Activity activityLauncher;

        /// <summary>
        /// Re-evaluated on every access, so each view or size built later binds to whichever
        /// activity is current at that moment, not the one current when the service was created.
        /// </summary>
        static Context Context => WalletApplication.CurrentActivity;

        static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();
        /// <summary>
        /// Converted from dp to pixels with the current activity, so the pixel result can differ
        /// between devices and between calls.
        /// </summary>
        static int AlertWidth => Extensions.DpsToPixels(ALERT_WIDTH_DPS, Context);
        /// <summary>
        /// The card's height follows its content, while its width stays fixed at AlertWidth.
        /// </summary>
        static int AlertHeight => ViewGroup.LayoutParams.WrapContent;
        static int AlertRadius => Extensions.DpsToPixels(ALERT_RADIUS_DPS, Context);
        static int Space => Extensions.DpsToPixels(SPACE_DPS, Context);
        static int ButtonHeight => Extensions.DpsToPixels(BUTTON_HEIGHT_DPS, Context);
        static int ButtonWidth => ViewGroup.LayoutParams.MatchParent;
        static int ContentWidth => ViewGroup.LayoutParams.MatchParent;
        static int ContentHeight => ViewGroup.LayoutParams.MatchParent;
        static Color AlertBackground => ColorsService.White.ToColor();
        static Color ButtonColor => ColorsService.Secondary.ToColor();
        static int MatchParent => ViewGroup.LayoutParams.MatchParent;
        static int WrapContent => ViewGroup.LayoutParams.WrapContent;

        /// <summary>
        /// Calling this again while a progress dialog is tracked returns at once and does not show
        /// a second overlay.
        /// </summary>
        public async Task ShowProgressAsync()
        {
            if (progressDialog == null)
            {
                // The ShowEvent completes this, so the awaiting caller resumes only after the
                // dialog is actually on screen, not just after it is queued.
                var tcs = new TaskCompletionSource<bool>();

                // Stored before the UI-thread callback runs, so HideProgressAsync can check this
                // activity even if the current activity changes afterwards.
                activityLauncher = WalletApplication.CurrentActivity;
                // The dialog is created on the UI thread. The field is therefore assigned inside
                // the callback, and not yet when RunOnUiThread returns.
                WalletApplication.CurrentActivity.RunOnUiThread(() =>
                {
                    progressDialog = new Dialog(WalletApplication.CurrentActivity);
                    progressDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                    progressDialog.SetContentView(Resource.Layout.dialog_progress);
                    // With no cancel by back press or by an outside touch, only HideProgressAsync
                    // can close the overlay.
                    progressDialog.SetCancelable(false);
                    progressDialog.SetCanceledOnTouchOutside(false);
                    // A transparent window background lets only the dialog_progress layout show,
                    // with no default dialog frame around it.
                    progressDialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    progressDialog.ShowEvent += (object s, EventArgs e) => tcs.SetResult(false);
                    progressDialog.Show();
                });

                await tcs.Task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Safe to call when nothing is showing: the field is cleared either way, and any exception
        /// is tracked and swallowed rather than passed to the caller.
        /// </summary>
        public async Task HideProgressAsync()
        {
            try
            {
                // The dialog is dismissed only if it is showing and its activity is still alive.
                // Otherwise the field is cleared without dismissing, so a later ShowProgressAsync
                // creates a new dialog.
                if (progressDialog != null && progressDialog.IsShowing && !activityLauncher.IsDestroyed)
                {
                    // The DismissEvent completes this, so the caller resumes only after the dialog
                    // has really closed.
                    var tcs = new TaskCompletionSource<bool>();

                    progressDialog.DismissEvent += (object s, EventArgs e) => tcs.SetResult(false);
                    progressDialog.Dismiss();

                    await tcs.Task.ConfigureAwait(false);
                }

                // Reached in both branches. If an exception is thrown before this line, the field
                // keeps its old dialog, and ShowProgressAsync will then skip creating a new one.
                progressDialog = null;
            }
            catch(Exception ex)
            {
                ex.Track();
            }
        }

        /// <summary>
        /// Single-button form. The accept text comes from IStringsService, and an empty option text
        /// hides the option button.
        /// </summary>
        public async Task ShowAlertAsync(string title, string message)
        {
            await ShowAlertAsync(title, message, ServiceLocator.Get<IStringsService>().AlertDefaultAcceptButtonText, string.Empty, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as the full overload, with a caller-supplied accept text and no option button.
        /// </summary>
        public async Task ShowAlertAsync(string title, string message, string acceptButtonText)
        {
            await ShowAlertAsync(title, message, acceptButtonText, string.Empty, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Both buttons complete the same result (true), so the caller cannot tell which one was
        /// pressed. Only the option button runs opcionButtonAction.
        /// </summary>
        public async Task ShowAlertAsync(string title, string message, string acceptButtonText, string optionButtonText, Action opcionButtonAction)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The dialog object is constructed on the UI thread and handed back through this
            // second completion source; the views are then configured after the await.
            var tcsDialog = new TaskCompletionSource<Controls.ObrivikDialog>();

            WalletApplication.CurrentActivity.RunOnUiThread(() =>
            {
                tcsDialog.SetResult(new Controls.ObrivikDialog());
            });

            var dialog = await tcsDialog.Task.ConfigureAwait(false);

            dialog.SetContentView(Resource.Layout.dialog_alert);

            TextView titleLabel             = dialog.FindViewById<TextView>(Resource.Id.titleLabel);
            TextView messageLabel           = dialog.FindViewById<TextView>(Resource.Id.messageLabel);
            // The alert layout is shared with ShowQuestionAsync, so its cancel button and divider
            // are hidden here.
            dialog.FindViewById(Resource.Id.cancelButton).Visibility = ViewStates.Gone;
            dialog.FindViewById(Resource.Id.dividerView).Visibility = ViewStates.Gone;                        
            titleLabel.Text                 = title;
            messageLabel.Text               = message;

            // A null or empty title or message collapses its label, so no blank row is left
            // behind.
            titleLabel.Visibility           = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
            messageLabel.Visibility         = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;

            LinearLayout OptionLayout       = dialog.FindViewById<LinearLayout>(Resource.Id.OptionLayout);
            // With no option text the whole option row is gone, and the option command can no
            // longer be triggered from the UI.
            OptionLayout.Visibility         = string.IsNullOrEmpty(optionButtonText) ? ViewStates.Gone : ViewStates.Visible;

            Controls.ObrivikButton OptionButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.OptionButton);
            OptionButton.Text               = optionButtonText;
            OptionButton.OnClickCommand     = new Command(async () =>
            {
                // The action runs before the dismissal, and the task completes only after the
                // dialog has closed.
                opcionButtonAction?.Invoke();
                
                await dialog.DismissAsync().ConfigureAwait(false);
                tcs.SetResult(true);
            });

            Controls.ObrivikButton acceptButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.acceptButton);
            acceptButton.Text               = acceptButtonText;
            acceptButton.OnClickCommand     = new Command(async () =>
            {
                await dialog.DismissAsync().ConfigureAwait(false);
                tcs.SetResult(true);
            });

            // ShowAsync only puts the dialog on screen. The second await holds the caller until a
            // button completes tcs.
            await dialog.ShowAsync().ConfigureAwait(false);
            await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards a null image name, so the image branch of the full overload is skipped.
        /// </summary>
        public async Task<bool> ShowQuestionAsync(string title, string question, string acceptButtonText, string cancelButtonText)
        {
            return await ShowQuestionAsync(title, question, null, acceptButtonText, cancelButtonText).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true for accept and false for cancel. Unlike ShowAlertAsync, this builds the
        /// dialog directly on the calling thread.
        /// </summary>
        public async Task<bool> ShowQuestionAsync(string title, string question, string imageName, string acceptButtonText, string cancelButtonText)
        {
			var tcs = new TaskCompletionSource<bool>();
            var dialog = new Controls.ObrivikDialog();
            dialog.SetContentView(Resource.Layout.dialog_alert);
            TextView titleLabel = dialog.FindViewById<TextView>(Resource.Id.titleLabel);
            TextView messageLabel = dialog.FindViewById<TextView>(Resource.Id.messageLabel);
            Controls.ObrivikButton acceptButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.acceptButton);
            Controls.ObrivikButton cancelButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.cancelButton);
            titleLabel.Text = title;
            messageLabel.Text = question;
            acceptButton.Text = acceptButtonText;

            // An image switches the layout: the image view is shown, the message becomes
            // start-aligned, and both buttons are resized.
            if (!string.IsNullOrEmpty(imageName))
            {
                var imageView = dialog.FindViewById(Resource.Id.imageView);
                imageView.Background = Extensions.GetDrawable(imageName);
                imageView.Visibility = ViewStates.Visible;
                messageLabel.TextAlignment = TextAlignment.TextStart;
                acceptButton.SetHeight(50, true);
                cancelButton.SetHeight(50, true);
            }

            acceptButton.OnClickCommand = new Command(async () =>
            {
                await dialog.DismissAsync().ConfigureAwait(false);
                tcs.SetResult(true);
            });

            // Hidden by default. Without cancel text only the accept button can complete tcs, so
            // the result is then always true.
            cancelButton.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(cancelButtonText))
            {
                cancelButton.Visibility = ViewStates.Visible;
                cancelButton.Text = cancelButtonText;
                cancelButton.OnClickCommand = new Command(async () =>
                {
                    await dialog.DismissAsync().ConfigureAwait(false);
                    tcs.SetResult(false);
                });
            }

            await dialog.ShowAsync().ConfigureAwait(false);

            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the index the user ticked when accept is pressed, or the original
        /// currentSelection when cancel is pressed.
        /// </summary>
        public async Task<short> ShowOptionListAsync(string title, short currentSelection, IList<string> optionList, string acceptButtonText, string cancelButtonText)
        {
            var tcs = new TaskCompletionSource<short>();

            Controls.ObrivikDialog dialog      = new Controls.ObrivikDialog();
            dialog.SetContentView(Resource.Layout.dialog_option_list);
            TextView titleLabel             = dialog.FindViewById<TextView>(Resource.Id.titleLabel);
            Controls.ObrivikButton acceptButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.acceptButton);
            Controls.ObrivikButton cancelButton = dialog.FindViewById<Controls.ObrivikButton>(Resource.Id.cancelButton);

            titleLabel.Text                 = title;

            acceptButton.Text               = acceptButtonText;
            acceptButton.OnClickCommand     = new Command(async ()=> 
            { 
                await dialog.DismissAsync().ConfigureAwait(false);
                // Reads currentSelection when the button is clicked, not when the command is
                // created, so it returns the last row tapped by the user.
                tcs.SetResult(currentSelection);
            });

            // A snapshot taken before any row tap can change currentSelection. For example, with a
            // starting value of 2, tapping row 0 and then cancelling returns 2, while accepting
            // returns 0.
            short previousValue             = currentSelection;

            cancelButton.Text               = cancelButtonText;
            cancelButton.OnClickCommand     = new Command(async () =>
            {
                await dialog.DismissAsync().ConfigureAwait(false);
                tcs.SetResult(previousValue);
            });

            LinearLayout listLayout         = dialog.FindViewById<LinearLayout>(Resource.Id.listLinearLayout);

            // A null list produces no rows. The dialog still opens, and both buttons return
            // currentSelection unchanged.
            for (short i = 0; optionList != null && i < optionList.Count; i++)
            {
                // Separators go only between rows, so children alternate row, separator, row.
                // UpdateOptionList depends on this to find the rows at even positions.
                if (i > 0)
                {
                    listLayout.AddSeparator(17, dialog.Context);
                }

                // The handler overwrites the captured currentSelection and redraws every checkbox,
                // so only one row appears selected at a time.
                listLayout.AddView(GetRow(i, optionList[i], dialog.Context, (x) => 
                { 
                    currentSelection = x;
                    UpdateOptionList(listLayout, currentSelection); 
                }));
            }

            // Draws the starting selection. A currentSelection outside 0..Count-1 leaves every row
            // unchecked.
            UpdateOptionList(listLayout, currentSelection);

            await dialog.ShowAsync().ConfigureAwait(false);
            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Steps by 2 to skip the separators and maps child i to option i/2. With three options the
        /// children are 0 to 4, and the rows at 0, 2 and 4 are options 0, 1 and 2.
        /// </summary>
        static void UpdateOptionList(ViewGroup listLinearLayout, short currentSelection)
        {
            for (short i = 0; i < listLinearLayout.ChildCount; i += 2)
            {
                var rowLayout = listLinearLayout.GetChildAt(i) as LinearLayout;
                // Relies on GetRow adding the ImageView as each row's first child.
                var imageView = (rowLayout as ViewGroup).GetChildAt(0) as ImageView;
                var background = (i / 2) == currentSelection ? Resource.Drawable.checkbox_selected : Resource.Drawable.checkbox_unselected;

                imageView.SetImageDrawable(Extensions.GetDrawable(background));
            }
        }

        /// <summary>
        /// Builds one tappable row with a checkbox image followed by the option text. Tapping
        /// anywhere on the row reports its index through OnSelected.
        /// </summary>
        static View GetRow(short index, string text, Context context, Action<short> OnSelected)
        {
            var layout              = new LinearLayout(context);

            layout.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layout.SetGravity(GravityFlags.CenterVertical);
            layout.Orientation      = Orientation.Horizontal;

            var imageView           = new ImageView(context);

            imageView.SetLinearLayoutParameters(Extensions.DpsToPixels(24, context));
            // The image and the text are set non-clickable so that taps fall through to the row
            // layout's Click handler.
            imageView.Clickable     = false;
            imageView.SetImageDrawable(Extensions.GetDrawable(Resource.Drawable.checkbox_unselected));

            var textView            = new TextView(context);
            textView.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            textView.SetFont(Resource.Font.montserrat_light, 13);
            textView.SetTextColor(ColorsService.BaseDarken40.ToColor());
            textView.Text           = text;
            textView.Clickable      = false;

            // The image has to be added first, because UpdateOptionList finds it at child index 0.
            layout.AddView(imageView);
            layout.AddSeparator(17, context);
            layout.AddView(textView);
            
            layout.Click += (object s, EventArgs e) =>
            {
                // The index captured when the row was built is passed, so it matches the row's
                // position in optionList.
                OnSelected.Invoke(index);
            };

            return layout;
        }

        /// <summary>
        /// Shows a full-screen confirmation with an image and a message. It closes itself about
        /// three seconds after appearing, and the task completes once it is dismissed.
        /// </summary>
        public async Task ShowSuccessAsync(string message)
        {
            var ativity = WalletApplication.CurrentActivity;
            var tcs = new TaskCompletionSource<bool>();
            var dialog = new Controls.ObrivikDialog(Resource.Style.Obrivik_Mob_App_Wallet_Base);
            // Uses the success-specific window animation style for the dialog's enter and exit.
            dialog.Window.Attributes.WindowAnimations = Resource.Style.SuccessDialogAnimation;
            ColorDrawable dialogColor = ColorsService.White.ToColorDrawable((byte)204);
            dialog.Window.SetBackgroundDrawable(dialogColor);
            // A vertical layout centred on the screen, with the image above the message.
            LinearLayout layout = new LinearLayout(ativity);
            layout.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layout.SetGravity(GravityFlags.Center);
            layout.Orientation = Orientation.Vertical;


            TextView grettinsText = new TextView(ativity);
            grettinsText.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            grettinsText.SetPadding(16, 0, ativity);
            grettinsText.SetFont(Resource.Font.churchward_lorina_regular, 30);
            grettinsText.SetTextColor(ColorsService.Primary.ToColor());
            grettinsText.TextAlignment = TextAlignment.Center;
            grettinsText.Text = message;


            ImageView imageview = new ImageView(ativity);
            imageview.SetLayoutParams(Extensions.DpsToPixels(140, ativity), Extensions.DpsToPixels(140, ativity));
            imageview.Background = Extensions.GetDrawable(Resource.Drawable.success);


            layout.AddView(imageview);
            // A 24 dp separator sits between the image and the message.
            layout.AddSeparator(24, ativity);
            layout.AddView(grettinsText);

            dialog.SetContentView(layout);
            // The timer starts only once the dialog is shown. ConfigureAwait(true) keeps the
            // dismissal on the captured context.
            dialog.ShowEvent += async (object s, EventArgs e) =>
                {
                    await Task.Delay(3000).ConfigureAwait(true);
                    await dialog.DismissAsync().ConfigureAwait(true);
                    tcs.SetResult(false);
                    return;
                };
            // Unlike most methods here, these awaits resume on the captured context.
            await dialog.ShowAsync().ConfigureAwait(true);
            await tcs.Task.ConfigureAwait(true);
        }

        /// <summary>
        /// Builds a title, an image and an explanation on the UI thread and shows them in a card
        /// with one continue button. The task completes when that button is pressed.
        /// </summary>
        public async Task ShowImageWithExplanationAsync(string title, string imageName, string explanation, string continueButton)
        {
            var tcs = new TaskCompletionSource<bool>();

            WalletApplication.CurrentActivity.RunOnUiThread(async () =>
            {
                var titleTextView = new TextView(Context);
                titleTextView.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                titleTextView.SetFont(Resource.Font.montserrat_medium, 20);
                titleTextView.SetTextColor(ColorsService.Primary.ToColor());
                titleTextView.Text = title;

                var imageView = new ImageView(Context);
                imageView.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // The image loads asynchronously and is not awaited, so the dialog can appear
                // before the image is ready.
                imageView.SetDrawableAsync(imageName, true);

                var explanationTextView = new TextView(Context);
                explanationTextView.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                explanationTextView.SetFont(Resource.Font.montserrat_light, 16);
                explanationTextView.SetTextColor(ColorsService.Primary.ToColor());
                explanationTextView.TextAlignment = TextAlignment.Center;
                explanationTextView.Text = explanation;

                // With no title the card shows the image and then the explanation. With a title
                // the order is title, explanation and then image.
                await (string.IsNullOrEmpty(title) ? ShowAlertWithLinearLayoutAsync(tcs, continueButton, imageView, explanationTextView) : ShowAlertWithLinearLayoutAsync(tcs, continueButton, titleTextView, explanationTextView, imageView)).ConfigureAwait(false);
            });

            // Completed by the close button created in ShowAlertWithLinearLayoutAsync, not by the
            // UI-thread callback.
            await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Lays out a centred card of fixed width with each given view, followed by a close button
        /// that dismisses the dialog and completes tcs with false. It returns once the dialog is
        /// shown, and the caller waits on tcs instead.
        /// </summary>
        static async Task ShowAlertWithLinearLayoutAsync(TaskCompletionSource<bool> tcs, string acceptButton, params View[] controls)
        {
            var dialog              = new Controls.ObrivikDialog();
            // The window fills the screen, and the container centres the narrower card inside it.
            dialog.Window.SetLayout(ContentWidth, ContentHeight);

            var containerLayout     = new LinearLayout(Context);
            containerLayout.SetLayoutParams(ContentWidth, ContentHeight);
            containerLayout.SetGravity(GravityFlags.Center);

            var linearLayout        = new LinearLayout(Context);
            linearLayout.SetLayoutParams(AlertWidth, AlertHeight);
            linearLayout.Orientation = Orientation.Vertical;
            linearLayout.SetPadding(Space);
            linearLayout.SetRoundDrawable(AlertBackground, AlertRadius, Context);

            Controls.ObrivikButton closeButton  = new Controls.ObrivikButton(Context);
            closeButton.SetLayoutParams(ButtonWidth, ButtonHeight);
            closeButton.BaseColor = ButtonColor;
            closeButton.Text = acceptButton;
            closeButton.OnClickCommand = new Command(async () =>
            {
                await dialog.DismissAsync().ConfigureAwait(false);
                tcs.SetResult(false);
            });

            // A Space-sized separator follows every control, which keeps the close button apart
            // from the last one.
            controls.ToList().ForEach((v) => 
            {
                linearLayout.AddView(v);
                linearLayout.AddSeparator(Space);
            });

            linearLayout.AddView(closeButton);
            containerLayout.AddView(linearLayout);
            dialog.SetContentView(containerLayout);
            await dialog.ShowAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Asks for a cancellation reason from a spinner. It returns the spinner position on
        /// accept, or an InvalidParameter response on cancel or when parameters is null.
        /// </summary>
        public async Task<ApiResponse<int>> ShowCardCancelAlertAsync(CardCancelAlertParameters parameters)
        {
            if (parameters == null)
            {
                // The null check returns early, so no dialog is built.
                return await Task.FromResult(new ApiResponse<int>(ApiResponseType.InvalidParameter)).ConfigureAwait(false);
            }

            var tcs = new TaskCompletionSource<ApiResponse<int>>();

            var buttonHeight         = Extensions.DpsToPixels(50, Context);

            // Stays null until ShowAlertAsync returns. The button handlers read it through their
            // closures, so they depend on a click happening after the assignment.
            Controls.ObrivikDialog dialog = null;
            Spinner spinner          = GetCardCancelAlertSpinner(parameters);

            Controls.ObrivikButton cancelButton  = new Controls.ObrivikButton(Context);
            cancelButton.SetLayoutParams(ButtonWidth, buttonHeight);
            cancelButton.BaseColor   = ButtonColor;
            cancelButton.Text        = parameters.CancelButtonText;
            cancelButton.Style       = Enums.ButtonStyle.wireframe;
            cancelButton.OnClickCommand = new Command(async () =>
            {
                var result = new ApiResponse<int>(ApiResponseType.InvalidParameter);

                // The result is set through the dismissal callback rather than after the await.
                await dialog.DismissAsync(() => tcs.SetResult(result)).ConfigureAwait(false);
            });

            Controls.ObrivikButton acceptButton  = new Controls.ObrivikButton(Context);
            acceptButton.SetLayoutParams(ButtonWidth, buttonHeight);
            acceptButton.BaseColor   = ButtonColor;
            acceptButton.Text        = parameters.AcceptButtonText;
            // Starts disabled because position 0 is the placeholder. The ItemSelected handler
            // below enables it only for a real reason.
            acceptButton.Enabled     = false;
            acceptButton.OnClickCommand = new Command(async () =>
            {
                // The position counts the inserted placeholder. For Reasons [A, B] the list
                // becomes [placeholder, A, B], so choosing B returns 2, one more than B's index in
                // the caller's list.
                var result = new ApiResponse<int>(spinner.SelectedItemPosition);

                await dialog.DismissAsync(() => tcs.SetResult(result)).ConfigureAwait(false);
            });

            spinner.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
            {
                acceptButton.Enabled = e.Position != 0;
            };

            // Views are stacked in the order given: title, explanation, indications, reason
            // picker, cancel and accept.
            dialog = await ShowAlertAsync(
                GetCardCancelAlertTitleView(parameters),
                GetCardCancelAlertExplanationView(parameters),
                GetCardCancelAlertIndicationsView(parameters),
                GetCardCancelAlertComboBox(spinner),
                cancelButton,
                acceptButton).ConfigureAwait(false);

            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the given views in a centred rounded card with no built-in button, and returns the
        /// dialog once shown so the caller's own buttons can dismiss it.
        /// </summary>
        static async Task<Controls.ObrivikDialog> ShowAlertAsync(params View[] controls)
        {
            var dialog              = new Controls.ObrivikDialog();
            dialog.Window.SetLayout(ContentWidth, ContentHeight);

            var containerLayout     = new LinearLayout(Context);
            containerLayout.SetLayoutParams(ContentWidth, ContentHeight);
            containerLayout.SetGravity(GravityFlags.Center);

            var linearLayout        = new LinearLayout(Context);
            linearLayout.SetLayoutParams(AlertWidth, AlertHeight);
            linearLayout.Orientation = Orientation.Vertical;
            // Bottom padding is 0 because the separator added after the last control already
            // leaves a Space gap there.
            linearLayout.SetPadding(Space, Space, Space, 0);
            linearLayout.SetRoundDrawable(AlertBackground, AlertRadius, Context);

            controls.ToList().ForEach((v) => 
            {
                linearLayout.AddView(v);
                linearLayout.AddSeparator(Space);
            });

            containerLayout.AddView(linearLayout);
            dialog.SetContentView(containerLayout);
            await dialog.ShowAsync().ConfigureAwait(false);

            return dialog;
        }

        /// <summary>
        /// Size, colour and text all come from parameters, unlike the fixed-style title helper
        /// GetTitleTextView.
        /// </summary>
        static View GetCardCancelAlertTitleView(CardCancelAlertParameters parameters)
        {
            TextView titleTextView = new TextView(Context);
            titleTextView.SetLayoutParams(MatchParent, WrapContent);
            titleTextView.SetFont(Resource.Font.montserrat_medium, parameters.TitleTextSize);
            titleTextView.SetTextColor(parameters.TitleTextColor.ToColor());
            titleTextView.Text = parameters.TitleText;

            return titleTextView;
        }

        /// <summary>
        /// Puts a 50 dp image and the explanation side by side. LinearLayout is horizontal by
        /// default, and a Space separator sits between them.
        /// </summary>
        static View GetCardCancelAlertExplanationView(CardCancelAlertParameters parameters)
        {
            const int imageWidth = 50;
            TextView explanationTextView = new TextView(Context);
            explanationTextView.SetLayoutParams(MatchParent, WrapContent);
            explanationTextView.SetFont(Resource.Font.montserrat_light, 12);
            explanationTextView.SetTextColor(ColorsService.Base.ToColor());
            explanationTextView.Text = parameters.ExplanationText;

            ImageView imageView = new ImageView(Context);
            imageView.SetLayoutParams(Extensions.DpsToPixels(imageWidth, Context));
            imageView.Background = Extensions.GetDrawable(parameters.ImageName, ColorsService.Complementary.ToColor());

            LinearLayout layout = new LinearLayout(Context);
            layout.SetLayoutParams(MatchParent, WrapContent);
            layout.AddView(imageView);
            layout.AddSeparator(Space);
            layout.AddView(explanationTextView);

            return layout;
        }

        static View GetCardCancelAlertIndicationsView(CardCancelAlertParameters parameters)
        {
            TextView textView        = new TextView(Context);
            textView.SetLayoutParams(MatchParent, WrapContent);
            textView.SetFont(Resource.Font.montserrat_light, 12);
            textView.SetTextColor(ColorsService.Primary.ToColor());
            textView.Text            = parameters.IndicationsText;

            return textView;
        }

        /// <summary>
        /// The placeholder is inserted into parameters.Reasons itself, so that list grows by one on
        /// each call, and spinner positions are offset by one from the caller's original indices.
        /// </summary>
        static Spinner GetCardCancelAlertSpinner(CardCancelAlertParameters parameters)
        {
            IList<string> reasonList = parameters.Reasons;
            reasonList.Insert(0, parameters.ReasonPlaceholder);

            var arrayAdapter        = new Helpers.ArrayAdapterWithPlaceHolder<string>(reasonList);
            Spinner spinner         = new Spinner(Context);
            // Vertically centred within the 50 dp RelativeLayout that GetCardCancelAlertComboBox
            // places it in.
            spinner.SetRelativeLayoutParameters(MatchParent, Extensions.DpsToPixels(50, Context), new LayoutRules[] { LayoutRules.CenterVertical });
            spinner.Adapter         = arrayAdapter;
            spinner.Prompt          = parameters.ReasonPlaceholder;
            spinner.SetRoundDrawable(ColorsService.White.ToColor(), Extensions.DpsToPixels(4, Context), ColorsService.Base.ToColor(), Extensions.DpsToPixels(1, Context));

            return spinner;
        }

        /// <summary>
        /// Wraps the spinner in a RelativeLayout and overlays a down-arrow icon on its right edge.
        /// </summary>
        static View GetCardCancelAlertComboBox(View spinner)
        {
            var layout                  = new RelativeLayout(Context);
            layout.SetLayoutParams(MatchParent, Extensions.DpsToPixels(50, Context));

            var imageView               = new ImageView(Context);
            imageView.SetRelativeLayoutParameters(Extensions.DpsToPixels(24), Extensions.DpsToPixels(24), new LayoutRules[] { LayoutRules.AlignParentRight, LayoutRules.CenterVertical});
            imageView.Background        = Extensions.GetDrawable(Resource.Drawable.ic_picker_down, ColorsService.Secondary.ToColor());

            // The arrow is added after the spinner, so it is drawn above it.
            layout.AddView(spinner);
            layout.AddView(imageView);

            return layout;
        }

        /// <summary>
        /// Prompts for a password. On accept or on the keyboard action it returns the typed text,
        /// and on cancel it returns an InvalidParameter response.
        /// </summary>
        public async Task<ApiResponse<string>> ShowInputAlertAsync(string title, string imageName, string description, string placeholder, string accept, string cancel)
        {
            var tcs                 = new TaskCompletionSource<ApiResponse<string>>();
            var buttonHeight        = Extensions.DpsToPixels(50, Context);

            Controls.ObrivikDialog dialog      = null;
            Controls.ObrivikEntry input        = new Controls.ObrivikEntry(Context);

            input.SetLayoutParams(MatchParent, Extensions.DpsToPixels(90, Context));
            input.Placeholder       = placeholder;
            // The entry is masked as a password field.
            input.IsPassword        = true;
            
            Controls.ObrivikButton cancelButton  = new Controls.ObrivikButton(Context);
            // Zero width with weight 1 makes the two buttons share the row equally.
            cancelButton.SetLayoutParams(0, buttonHeight, 1f);
            cancelButton.BaseColor  = ButtonColor;
            cancelButton.Text       = cancel;
            cancelButton.Style      = Enums.ButtonStyle.wireframe;
            cancelButton.OnClickCommand = new Command(async () =>
            {
                await dialog.DismissAsync(() => tcs.SetResult(new ApiResponse<string>(ApiResponseType.InvalidParameter))).ConfigureAwait(false);
            });

            Controls.ObrivikButton acceptButton  = new Controls.ObrivikButton(Context);
            acceptButton.SetLayoutParams(0, buttonHeight, 1f);
            acceptButton.BaseColor  = ButtonColor;
            acceptButton.Text       = accept;
            // Accept stays disabled until the text passes IsValidPassword. The TextChanged handler
            // re-checks this on every edit.
            acceptButton.Enabled    = false;
            acceptButton.OnClickCommand = new Command(async () =>
            {
                await dialog.DismissAsync(() => tcs.SetResult(new ApiResponse<string>(input.Text))).ConfigureAwait(false);
            });

            input.TextChanged += (s, e) =>
            {
                acceptButton.Enabled = input.Text.IsValidPassword();
            };

            // The keyboard action submits only when accept is enabled, so it follows the same
            // validity rule as the button.
            input.EditorAction += async (s, e) =>
            {
                if (acceptButton.Enabled)
                {
                    await dialog.DismissAsync(() => tcs.SetResult(new ApiResponse<string>(input.Text))).ConfigureAwait(false);
                }
            };

            LinearLayout buttonsLayout  = new LinearLayout(Context);
            buttonsLayout.SetLayoutParams(MatchParent, WrapContent);
            buttonsLayout.Orientation = Orientation.Horizontal;
            buttonsLayout.AddViewsWithSpace(Space, cancelButton, acceptButton);

            LinearLayout containerLayout = new LinearLayout(Context);
            containerLayout.SetLayoutParams(MatchParent, WrapContent);
            containerLayout.Orientation = Orientation.Vertical;
            // The description row, the input and the button row are stacked, and then passed as a
            // single view after the title.
            containerLayout.AddViews(GetCancelCardConfirmationMessageView(imageName, description), input, buttonsLayout);

            dialog = await ShowAlertAsync(GetTitleTextView(title), containerLayout).ConfigureAwait(false);

            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Shows a 50 dp square image next to the description. The text takes all the remaining
        /// width through its weight of 1.
        /// </summary>
        static View GetCancelCardConfirmationMessageView(string imageName, string description)
        {
            var descriptionImageWidth = Extensions.DpsToPixels(50, Context);
            var layout          = new Controls.ObrivikLinearLayout(Context);

            layout.SetLayoutParams(MatchParent, WrapContent);
            layout.Orientation  = Orientation.Horizontal;

            var textView        = GetMessageTextView(description);
            textView.SetLayoutParams(0, WrapContent, 1f);

            var imageView       = new ImageView(Context);
            imageView.SetLayoutParams(descriptionImageWidth, descriptionImageWidth);
            imageView.Background = Extensions.GetDrawable(imageName, ColorsService.Secondary.ToColor());

            layout.AddViewsWithSpace(Space, imageView, textView);

            return layout;
        }

        /// <summary>
        /// Fixed title style: medium font, size 16, primary colour.
        /// </summary>
        static TextView GetTitleTextView(string title)
        {
            TextView titleTextView = new TextView(Context);
            titleTextView.SetLayoutParams(MatchParent, WrapContent);
            titleTextView.SetFont(Resource.Font.montserrat_medium, 16);
            titleTextView.SetTextColor(ColorsService.Primary.ToColor());
            titleTextView.Text = title;            

            return titleTextView;
        }

        /// <summary>
        /// Fixed body style: light font, size 12, base colour.
        /// </summary>
        static TextView GetMessageTextView(string message)
        {
            TextView messageTextView = new TextView(Context);
            messageTextView.SetLayoutParams(MatchParent, WrapContent);
            messageTextView.SetFont(Resource.Font.montserrat_light, 12);
            messageTextView.SetTextColor(ColorsService.Base.ToColor());
            messageTextView.Text = message;

            return messageTextView;
        }

        /// <summary>
        /// Shows a short toast on the current activity. Nothing waits for it or tracks it.
        /// </summary>
        public void ShowToast(string message)
        {
            Toast.MakeText(Context, message, ToastLength.Short).Show();
        }

        /// <summary>
        /// Shows a title, the folio in large secondary-coloured text and a message, all centred,
        /// with one button. The task completes after the button dismisses the dialog.
        /// </summary>
        public async Task ShowCancellationFolioAsync(string title, string folio, string message, string button)
        {
            var tcs             = new TaskCompletionSource<bool>();
            var buttonHeight    = Extensions.DpsToPixels(50, Context);

            Controls.ObrivikDialog dialog      = null;

            Controls.ObrivikButton buttonControl = new Controls.ObrivikButton(Context);
            buttonControl.SetLayoutParams(ButtonWidth, buttonHeight);
            buttonControl.BaseColor   = ButtonColor;
            buttonControl.Text        = button;
            buttonControl.OnClickCommand = new Command(async () => 
            {
                // The button returns no value, so false only signals that the dialog has closed.
                await dialog.DismissAsync(() => tcs.SetResult(false)).ConfigureAwait(false);
            });

            TextView titleTextView = new TextView(Context);
            titleTextView.SetLayoutParams(MatchParent, WrapContent);
            titleTextView.SetFont(Resource.Font.montserrat_medium, 16);
            titleTextView.SetTextColor(ColorsService.Primary.ToColor());
            titleTextView.TextAlignment = TextAlignment.Center;
            titleTextView.Text = title;

            TextView folioTextView = new TextView(Context);
            folioTextView.SetLayoutParams(MatchParent, WrapContent);
            folioTextView.SetFont(Resource.Font.montserrat_medium, 30);
            folioTextView.SetTextColor(ColorsService.Secondary.ToColor());
            folioTextView.TextAlignment = TextAlignment.Center;
            folioTextView.Text = folio;

            TextView messageTextView = new TextView(Context);
            messageTextView.SetLayoutParams(MatchParent, WrapContent);
            messageTextView.SetFont(Resource.Font.montserrat_light, 12);
            messageTextView.SetTextColor(ColorsService.BaseDarken70.ToColor());
            messageTextView.TextAlignment = TextAlignment.Center;
            messageTextView.Text = message;

            dialog = await ShowAlertAsync(titleTextView, folioTextView, messageTextView, buttonControl).ConfigureAwait(false);

            await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Only the tracked progress dialog is released. The other dialogs are not kept by this
        /// class once their calls return.
        /// </summary>
        public void Dispose()
        {
            progressDialog?.Dispose();
        }
    }
}
