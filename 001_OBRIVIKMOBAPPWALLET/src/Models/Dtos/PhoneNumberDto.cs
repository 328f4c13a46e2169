/*
 * Holds a phone number and its country code as plain strings.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class PhoneNumberDto
    {
        public string CountryCode { get; set; }
        public string Number { get; set; }
    }
}
