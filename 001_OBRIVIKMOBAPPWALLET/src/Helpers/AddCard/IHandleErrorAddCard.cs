/*
 * Contract for a handler that reacts to a failed add-card API response.
 */
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.AddCard
{
    public interface IHandleErrorAddCard
    {
        Task Handle(ApiResponse response);
    }
}
