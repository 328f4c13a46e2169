/*
 * After a five-second pause, returns a fixed list holding one broadcasting notification; the
 * cancellation source is not used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class MockNotificationApiService : INotificationApiService
    {
        public async Task<ApiResponse<IList<NotificationDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(5000);

            return new ApiResponse<IList<NotificationDto>>(new List<NotificationDto>
            {
                new NotificationDto
                {
                    // Date is computed on each call as one day before the current local time, so
                    // the item always appears to be from yesterday.
                    Identifier = 0,
                    Title = "😷 Tramita seguro de vida COVID-19",
                    Body = "Ingresa a la liga y elige el paquete que más se ajuste a tus necesidades.",
                    Date = DateTime.Now.AddDays(-1),
                    Type = NotificationType.Broadcasting
                }
            });
        }
    }
}
