/*
 * Drives account cancellation. On navigation it loads the poll reasons into pollQuestions and the
 * view, lets the user toggle reasons by identifier, and on continue requests a cancellation secure
 * code. After an intermediate alert, the confirm-code screen calls back into CancelAccount, which
 * sends one answer per question. On success it shows an alert whose continue button logs
 * analytics, closes the session and sets the launcher as root. pollQuestions is the state shared
 * between loading, toggling and submitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class CancelAccountViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the questions whose IsSelected flags are toggled and later turned into answers. It
        /// stays empty until LoadReasonsAsync succeeds.
        /// </summary>
        private List<QuestionDto> pollQuestions = new();

        /// <summary>
        /// This property is separate from the base View property and has a cancellation-specific
        /// type; code in this class that reads View gets this one.
        /// </summary>
        public ICancelAccountView View { get; set; }

        /// <summary>
        /// Expression-bodied, so each read builds a new Command.
        /// </summary>
        public ICommand ContinueCommand => new Command(
            async () => await NavigateToCancelAccountEmail()
        );

        public ICommand PollOptionCheckedCommand => new Command(
            (object identifier) => UpdatePollQuestion(identifier)
        );

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Reasons are fetched only while the list is empty, so navigating back here keeps
            // existing selections. The load is started without being awaited.
            if (!pollQuestions.Any())
            {
                LoadReasonsAsync().GetAwaiter();
            }

            // Back is replaced so that it pops two pages instead of the base single pop.
            OnBackCommand = new Command(async () =>
            {
                await NavigationService.PopAsync();
                await NavigationService.PopAsync();
            });
        }

        public async Task LoadReasonsAsync()
        {
            await HudService.ShowProgressAsync();

            var response = await UserApiService.GetQuestionList(cancellationTokenSource);
            if (response.IsSuccess())
            {
                // pollQuestions and the view receive the same list instance, so toggling a stored
                // question changes the objects the view was given.
                pollQuestions = response.Result;
                View.ReasonsList = response.Result;
                await HudService.HideProgressAsync();
            }
            else
            {
                await HandleErrorAsync(response, async () => await LoadReasonsAsync());
            }

            await HudService.HideProgressAsync();
        }

        private void UpdatePollQuestion(object identifier)
        {
            // Convert.ToInt16 accepts numeric strings and boxed numbers, e.g. "3" becomes 3, and
            // throws for non-numeric or out-of-range input. An id with no matching question is
            // ignored.
            short id = System.Convert.ToInt16(identifier);
            var question = pollQuestions.Find(q => q.Identifier == id);
            if (question != null)
            {
                question.IsSelected = !question.IsSelected;
            }
        }

        private async Task NavigateToCancelAccountEmail()
        {
            await GetSecureCode();
        }

        public async Task GetSecureCode()
        {
            await HudService.ShowProgressAsync();

            var resp = await UserApiService.RetrieveSecureCodeAsync(SessionService.User, TwoFactorAuthCodeType.CodeCancelAccount, cancellationTokenSource);
            
            // Progress is hidden before the result is checked, so both the alert path and the
            // error path start without it.
            await HudService.HideProgressAsync();

            if (resp.IsSuccess())
            {
                // The confirm screen gets a validate callback that runs the cancellation. That
                // screen is pushed only when the user continues from the alert below.
                Func<UserDto, Task> confirmFunc = async (user) => await CancelAccount(user);
                Func<Task> forwardFunc = () => NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new()
                {
                    { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, confirmFunc },
                    { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.CodeCancelAccount },
                    { ConfirmSecureCodeViewModel.USER_PARAM, SessionService.User },
                    { ConfirmSecureCodeViewModel.TITLE_PARAM, Strings.CancelAccountReasonsTitle }
                });
                
                await NavigationService.PushAsync(nameof(AlertViewModel), new()
                {
                    { AlertViewModel.PARAM_TITLE, Strings.AlertSuccessRecoveryPasswordTitle },
                    { AlertViewModel.PARAM_MESSAGE, Strings.AlertSuccessRecoveryPassword },
                    { AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome" },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, forwardFunc },
                });
            }
            else
            {
                await HandleErrorAsync(resp, async () => await GetSecureCode());
            }
        }

        private async Task CancelAccount(UserDto user)
        {
            // Every loaded question becomes an answer with a fixed poll id of 1 and T or F for its
            // selection. For example, question 4 selected and question 7 not give Question "4"
            // with Answer T and Question "7" with Answer F.
            var answers = pollQuestions.Select(q => new AnswerDto
            {
                PollId = 1,
                Answer = q.IsSelected ? "T" : "F",
                Question = q.Identifier.ToString()
            }).ToList();

            await HudService.ShowProgressAsync();
            var resp = await UserApiService.CancelAccount(user, answers, cancellationTokenSource);
            await HudService.HideProgressAsync();

            if (resp.IsSuccess())
            {
                Func<Task> forwardFunc = () =>
                {
                    // Analytics gets the first selected question, or null when none is selected.
                    // The session is closed before the root is reset to the launcher.
                    var selected = pollQuestions.FirstOrDefault(x => x.IsSelected);
                    AnalyticsService.CancelAccountResultSuccessfulEvent(selected);
                    SessionService.CloseSession();
                    return NavigationService.SetRootAsync(nameof(LauncherViewModel));
                };

                // The user's email is shown as the alert's input text.
                await NavigationService.PushAsync(nameof(AlertViewModel), new()
                {
                    { AlertViewModel.PARAM_TITLE, Strings.CancelAccountDialogTitle },
                    { AlertViewModel.PARAM_MESSAGE, Strings.CancelAccountDialogText },
                    { AlertViewModel.PARAM_IMAGE_NAME, "alert_success" },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.CancellationFolioAlertButton },
                    { AlertViewModel.PARAM_INPUT_TEXT, user.Email },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, forwardFunc }
                });
            }
            else
            {
                await HandleErrorAsync(resp, async () => await CancelAccount(user));
            }
        }
    }
}
