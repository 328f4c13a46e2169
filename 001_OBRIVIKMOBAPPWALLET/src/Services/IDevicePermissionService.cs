/*
 * Checks whether a device permission is granted and requests it asynchronously, with a settable
 * flag recording a location request.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IDevicePermissionService
    {
        bool IsLocationRequested { get; set; }
        bool IsGranted(DevicePermission permission);

        Task RequestAsync(DevicePermission permission);
    }
}
