/*
 * Product group request codes: ProductGroupList is 1, ProductGroup is 3.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ProductGroupGetListOperation
    {
        ProductGroupList = 1,
        ProductGroup = 3
    }
}
