/*
 * Contract for reporting the device's biometric type and running an authentication prompt with the
 * given texts.
 */
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IBiometricsService
    {
        BiometricType Type { get; }


        Task<BiometricResult> AuthenticateAsync(string title, string description, string cancelButton);
    }
}
