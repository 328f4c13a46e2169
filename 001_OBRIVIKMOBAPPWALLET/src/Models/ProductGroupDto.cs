using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A group of card products, as listed by ProductGroupGetList.
    /// </summary>
    public class ProductGroupDto
    {
        #region Properties

        public int Identifier { get; set; }

        public string ProductName { get; set; }

        public IList<ProductDto> ProductList { get; set; }

        #endregion
    }
}
