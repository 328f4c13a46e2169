/*
 * Navigation directions, push or pop; POP aliases Pop.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum NavigationType
    {
        Push,
        Pop,
        POP = Pop
    }
}
