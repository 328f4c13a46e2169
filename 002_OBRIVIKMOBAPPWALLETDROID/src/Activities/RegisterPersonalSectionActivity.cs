/*
 * Collects the user's first and last name and shows a notice-of-privacy label whose link words are
 * underlined and coloured. The view model pushes the notice text and the link words through the
 * two properties, and reads the check state through TermsAndConditionsCheck. The name fields
 * forward every state change to FieldsChangedCommand. Pressing the editor action moves focus from
 * first name to last name, then submits through ContinueCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterPersonalSectionActivity : UserPersonalInformationActivity<RegisterPersonalSectionViewModel>, IRegisterPersonalSectionView
    {
        /// <summary>
        /// Exposed to the view model only as an ICheckableControl through TermsAndConditionsCheck.
        /// </summary>
        private ObrivikCheckBox noticeOfPrivacyCheckBox;
        private TextView noticeOfPrivacyLabel;
        private string termsAndConditionsText;
        private string termsAndConditionsLink;

        public OBRIVIK.MOB.APP.WALLET.Controls.ICheckableControl TermsAndConditionsCheck => noticeOfPrivacyCheckBox;

        /// <summary>
        /// Both setters call LoadNoticeOfPrivacy, so the text and the link can be assigned in
        /// either order. Only the call made after both are present does any styling.
        /// </summary>
        public string TermsAndConditionsText
        {
            get => termsAndConditionsText;
            set
            {
                termsAndConditionsText = value;
                LoadNoticeOfPrivacy();
            }
        }

        public string TermsAndConditionsLink
        {
            get => termsAndConditionsLink;
            set
            {
                termsAndConditionsLink = value;
                LoadNoticeOfPrivacy();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Sets the back-reference before any control is wired, so commands run from the
            // handlers below reach this view.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_register_personal_section, StringsService.RegisterPersonalSectionView, Resource.Drawable.ic_back);

            FindViewById(Resource.Id.progressBar).Background = ColorsService.Complementary.ToColorDrawable();

            firstNameEntry = FindViewById<ObrivikEntry>(Resource.Id.firstNameEntry);
            lastNameEntry = FindViewById<ObrivikEntry>(Resource.Id.lastNameEntry);
            noticeOfPrivacyCheckBox = FindViewById<ObrivikCheckBox>(Resource.Id.noticeOfPrivacyCheckBox);
            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);

            firstNameEntry.EditorAction += (s, e) =>
            {
                lastNameEntry.RequestFocus();
            };

            // Submitting from the last field hides the keyboard first. It runs ContinueCommand
            // only while the button is enabled, so the keyboard shortcut cannot skip the button's
            // enabled state.
            lastNameEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                if (continueButton.Enabled)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };

            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            firstNameEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            lastNameEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);

            noticeOfPrivacyLabel = FindViewById<TextView>(Resource.Id.noticeOfPrivacyLabel);
            // The whole label is the tap target, not just the highlighted span. A null command is
            // ignored.
            noticeOfPrivacyLabel.Click += (s, e) => ViewModel.TermsAndConditionsCommand?.Execute(null);
        }

        public void LoadNoticeOfPrivacy()
        {
            // Leaves the label untouched until both strings are non-empty and the link occurs in
            // the text, ignoring case, so IndexOf below cannot return -1.
            if (string.IsNullOrEmpty(termsAndConditionsText) || string.IsNullOrEmpty(termsAndConditionsLink) || !termsAndConditionsText.Contains(termsAndConditionsLink, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Color normalColor = ColorsService.Black.ToColor();
            Color linkColor = new Color(36, 36, 239);

            noticeOfPrivacyLabel.SetFont(Resource.Font.montserrat_light, 14);
            noticeOfPrivacyLabel.SetTextColor(normalColor);

            SpannableString spannable = new SpannableString(termsAndConditionsText);

            int linkStart = termsAndConditionsText.IndexOf(termsAndConditionsLink, StringComparison.OrdinalIgnoreCase);
            int linkEnd = linkStart + termsAndConditionsLink.Length;

            // ExclusiveExclusive keeps the span from growing over text inserted at either edge.
            spannable.SetSpan(new UnderlineSpan(), linkStart, linkEnd, SpanTypes.ExclusiveExclusive);
            spannable.SetSpan(new ForegroundColorSpan(linkColor), linkStart, linkEnd, SpanTypes.ExclusiveExclusive);

            noticeOfPrivacyLabel.TextFormatted = spannable;
        }
    }
}
