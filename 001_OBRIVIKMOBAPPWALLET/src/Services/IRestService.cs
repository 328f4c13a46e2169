/*
 * A Refit interface whose Post and Get both target an empty relative path, so requests go to the
 * client's base address. Responses come back as raw strings for callers to parse.
 */
using OBRIVIK.MOB.APP.WALLET.Models.Refit;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IRestService
    {
        [Post("")]
        Task<string> PostAsync([Body] RefitContentRequest contentRequest, CancellationToken token);

        [Get("")]
        Task<string> GetAsync(object @params, CancellationToken token);
    }
}
