/*
 * Card technology reference made of a numeric identifier and a name. It can be built from a raw
 * int or from a CardTechnology value, whose underlying integer becomes Identifier.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class CardTechnologyDto
    {
        #region Properties

        public int Identifier { get; set; }

        public string Name { get; set; }

        #endregion

        #region Contructors

        public CardTechnologyDto()
        {
        }

        public CardTechnologyDto(int identifier)
        {
            Identifier = identifier;
        }

        public CardTechnologyDto(CardTechnology technology)
        {
            Identifier = (int)technology;
        }

        #endregion
    }
}
