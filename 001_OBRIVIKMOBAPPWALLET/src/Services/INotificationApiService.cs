/*
 * Fetches the list of notifications from the server, wrapped in an ApiResponse and cancellable
 * through a CancellationTokenSource.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface INotificationApiService
    {
        Task<ApiResponse<IList<NotificationDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource);
    }
}
