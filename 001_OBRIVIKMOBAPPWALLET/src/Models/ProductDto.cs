namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A card product: its CardProduct id, factory, BIN prefix and card number length.
    /// </summary>
    public class ProductDto
    {
        #region Properties

        public int Identifier { get; set; }

        public int Factory { get; set; }

        public string Bin { get; set; }

        public int CardNumberLength { get; set; }

        #endregion

        #region Constructors

        public ProductDto()
        {
        }

        /// <summary>
        /// A null factory is stored as 0.
        /// </summary>
        public ProductDto(int identifier, int? factory)
        {
            Identifier = identifier;
            Factory = factory ?? 0;
        }

        #endregion
    }
}
