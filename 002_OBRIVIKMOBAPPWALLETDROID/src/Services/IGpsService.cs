/*
 * Asynchronous location source: two task-returning methods, GetLastLocationAsync and
 * GetLocationAsync, each yielding a LocationDto.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public interface IGpsService
    {
        Task<LocationDto> GetLastLocationAsync();

        Task<LocationDto> GetLocationAsync();
    }
}
