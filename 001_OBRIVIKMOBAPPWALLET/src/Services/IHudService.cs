/*
 * Declares the app's on-screen feedback: a progress indicator shown and hidden by separate calls,
 * alerts, questions with two buttons, option lists, success and toast messages, and dialogs that
 * hand back user input. Every member except ShowToast returns a Task, so the caller can await the
 * dialog before continuing.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IHudService
    {
        Task ShowProgressAsync();

        Task HideProgressAsync();

        Task ShowAlertAsync(string title, string message);

        /// <summary>
        /// opcionButtonAction is the callback paired with optionButtonText, the one overload that
        /// takes an action for a second button.
        /// </summary>
        Task ShowAlertAsync(string title, string message, string acceptButtonText, string optionButtonText, Action opcionButtonAction);

        Task ShowAlertAsync(string title, string message, string acceptButtonText);

        Task<bool> ShowQuestionAsync(string title, string question, string acceptButtonText, string cancelButtonText);

        Task<bool> ShowQuestionAsync(string title, string question, string imageName, string acceptButtonText, string cancelButtonText);

        Task<short> ShowOptionListAsync(string title, short currentSelection, IList<string> optionList, string acceptButtonText, string cancelButtonText);

        Task ShowSuccessAsync(string message);

        Task ShowImageWithExplanationAsync(string title, string imageName, string explanation, string continueButton);

        /// <summary>
        /// This method and ShowInputAlertAsync wrap their results in ApiResponse&lt;T&gt;, the same
        /// wrapper the API services return.
        /// </summary>
        Task<ApiResponse<int>> ShowCardCancelAlertAsync(CardCancelAlertParameters parameters);

        Task<ApiResponse<string>> ShowInputAlertAsync(string title, string imageName, string description, string placeholder, string accept, string cancel);

        /// <summary>
        /// The only void member, so a toast cannot be awaited and the caller moves on at once.
        /// </summary>
        void ShowToast(string message);

        Task ShowCancellationFolioAsync(string title, string folio, string message, string button);
    }
}
