/*
 * Checks whether a device sensor is active, asks for it to be activated, and reads the device's
 * current location as a LocationDto.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IDeviceSensorService
    {
        bool IsActive(DeviceSensor sensor);

        Task RequestActivateAsync(DeviceSensor sensor);

        Task<LocationDto> GetDeviceLocationAsync();
    }
}
