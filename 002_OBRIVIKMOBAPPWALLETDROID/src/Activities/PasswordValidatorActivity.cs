/*
 * Generic base activity for screens where a password is entered and then confirmed, backed by a
 * PasswordValidatorViewModel. Field text, validation and state pass to the view model through
 * IPasswordValidatorView. The view model reports five password rules back through the Validation*
 * properties, and each one redraws its indicator icon. A subclass must call InitControlReferences
 * after its layout is set. That call looks up the controls, routes their state and text changes to
 * view model commands, and picks the orientation of the rule rows from the screen width.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    public class PasswordValidatorActivity<VM> : BaseActivity<VM>, IPasswordValidatorView
        where VM : PasswordValidatorViewModel, new()
    {
        /// <summary>
        /// Compared with the display width returned by Display.GetSize, which is in pixels. A width
        /// at or below this value stacks the rule rows vertically.
        /// </summary>
        private const int MINIMUM_SIZE_DISPLAY = 360;

        protected ObrivikEntry passwordEntry;
        protected ObrivikEntry passwordConfirmationEntry;

        /// <summary>
        /// These backing states hold the last value the view model set for each rule. They keep the
        /// enum's default until first assigned.
        /// </summary>
        protected EntryState anUppercaseState;
        protected EntryState aNumberState;
        protected EntryState aLowercaseState;
        protected EntryState lengthState;
        protected EntryState withoutSimbolsState;

        /// <summary>
        /// These stay null until InitControlReferences runs. Setting any Validation* property
        /// before then fails inside ChangeIcon.
        /// </summary>
        protected ImageView anUppercaseImageView;
        protected ImageView aNumberImageView;
        protected ImageView aLowercaseImageView;
        protected ImageView lengthImageView;
        protected ImageView withoutSimbolsImageView;

        protected ObrivikButton continueButton;

        public string Password
        {
            get => passwordEntry.Text;
            set => passwordEntry.Text = value;
        }

        public Func<string, ControlValidation> PasswordValidation
        {
            get => passwordEntry.Validation;
            set => passwordEntry.Validation = value;
        }

        public bool IsPasswordOk => passwordEntry.State == EntryState.Success;

        public string PasswordConfirmation
        {
            get => passwordConfirmationEntry.Text;
            set => passwordConfirmationEntry.Text = value;
        }

        public Func<string, ControlValidation> PasswordConfirmationValidation
        {
            get => passwordConfirmationEntry.Validation;
            set => passwordConfirmationEntry.Validation = value;
        }

        public bool IsPasswordConfirmationOk => passwordConfirmationEntry.State == EntryState.Success;

        public bool CanContinue
        {
            get => continueButton.Enabled;
            set => continueButton.Enabled = value;
        }

        public EntryState ValidationWithoutSymbols
        {
            get => withoutSimbolsState;
            set
            {
                // The icon is swapped before the state is stored, so if the drawable update
                // throws, the getter still returns the previous state.
                ChangeIcon(withoutSimbolsImageView, value);
                withoutSimbolsState = value;
            }
        }

        public EntryState ValidationAnUppercase
        {
            get => anUppercaseState;
            set
            {
                ChangeIcon(anUppercaseImageView, value);
                anUppercaseState = value;
            }
        }

        public EntryState ValidationANumber
        {
            get => aNumberState;
            set
            {
                ChangeIcon(aNumberImageView, value);
                aNumberState = value;
            }
        }

        public EntryState ValidationALowercase
        {
            get => aLowercaseState;
            set
            {
                ChangeIcon(aLowercaseImageView, value);
                aLowercaseState = value;
            }
        }

        public EntryState ValidationLength
        {
            get => lengthState;
            set
            {
                ChangeIcon(lengthImageView, value);
                lengthState = value;
            }
        }

        /// <summary>
        /// Maps Error to the error drawable and Success to the success drawable. Every other state
        /// gets the inactive drawable. A new vector drawable is created from resources on every
        /// call.
        /// </summary>
        private void ChangeIcon(ImageView imageView, EntryState state)
        {
            var res = state == EntryState.Error ? Resource.Drawable.ic_validation_error :
                state == EntryState.Success ? Resource.Drawable.ic_validation_success : Resource.Drawable.ic_validation_inactive;
            imageView.SetImageDrawable(AndroidX.VectorDrawable.Graphics.Drawable.VectorDrawableCompat.Create(Resources, res, null));
        }

        /// <summary>
        /// Uses FindViewById, so it works only after the subclass has set a content view containing
        /// these ids.
        /// </summary>
        protected void InitControlReferences()
        {
            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            passwordEntry = FindViewById<ObrivikEntry>(Resource.Id.passwordEntry);
            // State changes and text changes go to separate commands. The view model can therefore
            // react to typing even when the entry's validation state has not changed.
            passwordEntry.StateChanged += (s, e) => ViewModel.StatusEntryChangedCommand.Execute(null);
            passwordEntry.TextChanged += (s, e) => ViewModel.TextEntryChangedCommand.Execute(null);
            passwordEntry.EditorAction += (s, e) => passwordConfirmationEntry.RequestFocus();

            passwordConfirmationEntry = FindViewById<ObrivikEntry>(Resource.Id.passwordConfirmationEntry);
            passwordConfirmationEntry.StateChanged += (s, e) => ViewModel.StatusEntryChangedCommand.Execute(null);
            passwordConfirmationEntry.TextChanged += (s, e) => ViewModel.TextEntryChangedCommand.Execute(null);
            // Done on the confirmation field closes the keyboard. It continues only when the
            // button is enabled, matching a tap on the button.
            passwordConfirmationEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                if (CanContinue)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };

            withoutSimbolsImageView = FindViewById<ImageView>(Resource.Id.withoutSimbolsImageView);
            anUppercaseImageView = FindViewById<ImageView>(Resource.Id.anUppercaseImageView);
            aNumberImageView = FindViewById<ImageView>(Resource.Id.aNumberImageView);
            aLowercaseImageView = FindViewById<ImageView>(Resource.Id.aLowercaseImageView);
            lengthImageView = FindViewById<ImageView>(Resource.Id.lengthImageView);

            ChangeOrientationLinearLayout();
        }

        protected void ChangeOrientationLinearLayout()
        {
            Point screenSize = new Point();
            WindowManager.DefaultDisplay.GetSize(screenSize);

            // Both layouts follow the same rule: for example, a width of 360 gives Vertical and
            // 361 gives Horizontal.
            FindViewById<LinearLayout>(Resource.Id.linearLayout_First).Orientation = screenSize.X <= MINIMUM_SIZE_DISPLAY
                ? Orientation.Vertical : Orientation.Horizontal;
            FindViewById<LinearLayout>(Resource.Id.linearLayout_Second).Orientation = screenSize.X <= MINIMUM_SIZE_DISPLAY
                ? Orientation.Vertical : Orientation.Horizontal;
        }
    }
}
