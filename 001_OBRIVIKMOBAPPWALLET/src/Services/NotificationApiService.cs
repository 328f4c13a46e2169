/*
 * Fetches the session user's notifications by posting a request for one page of PAGE_RECORDS
 * entries, with All false and the page number left at its type's default, and returns the
 * Notifications list from the response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class NotificationApiService : INotificationApiService
    {
        private const int PAGE_RECORDS = 20;

        public async Task<ApiResponse<IList<NotificationDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource)
        {
            var request = new NotificationMessageGetListRequest
            {
                Operation = NotificationMessageGetListOperation.GetNotifications,
                User = new UserDto { Identifier = ServiceLocator.Get<ISessionService>().User.Identifier },
                Paging = new PagingDto
                {
                    All = false,
                    PageNumber = default,
                    PageRecords = PAGE_RECORDS
                }
            };

            // The cancellation source is passed straight to PostAsync.
            return await ServiceLocator.Get<IWalletApiService>().PostAsync<NotificationMessageGetListRequest, NotificationMessageGetListResponse, IList<NotificationDto>>(request, resp => resp.Notifications, cancellationTokenSource);
        }
    }
}
