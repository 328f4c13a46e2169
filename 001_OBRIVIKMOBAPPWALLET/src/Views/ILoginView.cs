/*
 * Describes the login form: username and password with validators and Ok flags, a CanLogin flag
 * and a lock state. The Facebook and Apple members are functions that take an IHudService and
 * return ApiResponse<UserDto>, so the view supplies those sign-in flows as callable functions.
 */
using System;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ILoginView : IView
    {
        string Username { get; set; }
        Func<string, ControlValidation> UsernameValidation { get; set; }
        bool IsUsernameOk { get; }

        string Password { get; set; }
        Func<string, ControlValidation> PasswordValidation { get; set; }
        bool IsPasswordOk { get; }

        bool CanLogin { get; set; }
        Func<IHudService, Task<ApiResponse<UserDto>>> LoginWithFacebook { get; }
        Func<IHudService, Task<ApiResponse<UserDto>>> LoginWithApple { get; }

        Task ShowLoginOptions();

        bool IsLock { get; set; }

        /// <summary>
        /// Awaitable, so callers can wait until the attempts error has been shown.
        /// </summary>
        Task ShowErrorAttemps(string error);
    }
}
