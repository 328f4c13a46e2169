/*
 * Describes an alert with an image, a message, accept and cancel button texts and an input text,
 * all as settable strings.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IAlertView : IView
    {
        string ImageName { get; set; }
        string Message { get; set; }
        string AcceptButtonText { get; set; }
        string CancelButtonText { get; set; }
        string InputText { get; set; }
    }
}
