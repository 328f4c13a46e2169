/*
 * Visual button styles; the extra names alias Contained, Outlined or Text.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ButtonStyle
    {
        Contained,
        Outlined,
        Text,
        Primary = Contained,
        Clear = Outlined,
        wireframe = Outlined,
        Link = Text
    }
}
