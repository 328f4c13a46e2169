/*
 * Pairs a country object with a phone number string.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class PhoneNumber {

        public CountryDto Country { get; set; }
        public string Number { get; set; }
    }
    
}
