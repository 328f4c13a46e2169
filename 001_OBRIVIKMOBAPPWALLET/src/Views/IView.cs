/*
 * Base contract shared by most views here: a settable title.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IView
    {
        string Title { get; set; }
    }
}
