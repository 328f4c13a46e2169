/*
 * Holds the current and the new phone number, a flag that allows adding, an error setter and a
 * country code setter.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IRegisterPhoneView : IView
    {
        PhoneNumber CurrentPhoneNumber { get; set; }
        PhoneNumber PhoneNumber { get; set; }
        bool CanAddPhoneNumber { get; set; }
        void SetError(string description);
        void SetCountryCode(CountryDto country);
    }
}
