/*
 * Holds a rating as an int and a free-text comment.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IRateAppView : IView
    {
        int Rate { get; set; }

        string Comment { get; set; }
    }
}
