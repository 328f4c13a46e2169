/*
 * Technology groups numbered from one; zero, the default, names no member.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum TechnologyGroup
    {
        Physical = 1,
        Tag = 2,
        Presential = 3
    }
}
