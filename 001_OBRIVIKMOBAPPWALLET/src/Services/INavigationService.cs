/*
 * Declares view-model-based navigation: push, pop and set-root take a view model name and a
 * parameter dictionary keyed by ushort. Settable members hold the current parameters, the current
 * view model type and whether navigation is in progress.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface INavigationService
    {
        NavigationParameters NavigationParameters { get; set; }

        bool IsNavigating { get; set; }

        string CurrentViewModelType { get; set; }

        /// <summary>
        /// The NavigationParameters overload below casts its argument and forwards here, so an
        /// implementation must supply only this overload.
        /// </summary>
        Task PushAsync(string viewModelName, IDictionary<ushort, object> parameters);

        /// <summary>
        /// Lets callers build the parameters in place with a target-typed new().
        /// </summary>
        Task PushAsync(string viewModelName, NavigationParameters parameters) => PushAsync(viewModelName, (IDictionary<ushort, object>)parameters);

        Task PopAsync(IDictionary<ushort, object> parameters);

        Task SetRootAsync(string viewModelName, IDictionary<ushort, object> parameters);
    }
}
