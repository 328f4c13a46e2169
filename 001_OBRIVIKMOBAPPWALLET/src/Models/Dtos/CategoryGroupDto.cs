/*
 * Establishment category group with an identifier and a name, filled by deserialization through
 * the empty constructor.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class CategoryGroupDto
    {
        #region Properties

        public int Identifier { get; set; }

        public string Name { get; set; }

        #endregion

        #region Contructors

        public CategoryGroupDto()
        {
        }

        #endregion
    }
}
