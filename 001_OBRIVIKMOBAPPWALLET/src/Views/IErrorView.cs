/*
 * Describes an error screen with an image name and an error message.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IErrorView : IView
    {
        string ImageName { get; set; }
        string ErrorMessage { get; set; }

    }
}
