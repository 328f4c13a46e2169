/*
 * Describes an alert with an image name, a message and one accept button text.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IAlertWithTimerView : IView
    {
        string ImageName { get; set; }
        string Message { get; set; }
        string AcceptButtonText { get; set; }

    }
}
