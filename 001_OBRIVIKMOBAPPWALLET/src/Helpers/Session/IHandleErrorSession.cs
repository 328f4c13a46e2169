/*
 * Contract for handlers reacting to a failed login response, given the response, a retry action
 * and the login view.
 */
using System;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public interface IHandleErrorSession
    {
        Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view);
    }
}
