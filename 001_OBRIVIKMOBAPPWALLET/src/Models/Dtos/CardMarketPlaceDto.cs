/*
 * Card entry for MarketPlaceDto.CardList that holds only the card number, which the second
 * constructor sets.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class CardMarketPlaceDto
    {
        #region Properties

        public string Number { get; set; }

        #endregion

        #region Contructors

        public CardMarketPlaceDto()
        {
        }

        public CardMarketPlaceDto(string number)
        {
            Number = number;
        }

        #endregion
    }
}
