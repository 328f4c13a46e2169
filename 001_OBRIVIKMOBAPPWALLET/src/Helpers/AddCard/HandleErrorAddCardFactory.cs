/*
 * Maps add-card error codes to handlers. The table is filled on the first Create call, and the
 * three block codes all get a HandleAddCardLocked instance.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.AddCard
{
    public static class HandleErrorAddCardFactory
    {
        private static readonly Dictionary<ApiServiceErrorCode, IHandleErrorAddCard> handlers
            = new Dictionary<ApiServiceErrorCode, IHandleErrorAddCard>();

        public static IHandleErrorAddCard Create(ApiServiceErrorCode handler)
        {
            if (handlers.Count == 0)
            {
                handlers.Add(ApiServiceErrorCode.AddCardErrorManyTriesBlock, new HandleAddCardLocked());
                handlers.Add(ApiServiceErrorCode.AddCardErrorBlockAccount, new HandleAddCardLocked());
                handlers.Add(ApiServiceErrorCode.AddCardErrorAnotherUserBlockCard, new HandleAddCardLocked());
            }

            // A code not in the table leaves action null, so callers get null and must check
            // before calling Handle.
            handlers.TryGetValue(handler, out var action);
            return action;
        }
    }
}
