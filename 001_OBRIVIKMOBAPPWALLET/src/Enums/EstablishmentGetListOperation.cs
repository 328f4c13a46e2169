/*
 * Establishment list operation codes; EstablishmentGetList takes the implicit value 2.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum EstablishmentGetListOperation
    {
        EstablishmentGetSingleList = 1,
        EstablishmentGetList
    }
}
