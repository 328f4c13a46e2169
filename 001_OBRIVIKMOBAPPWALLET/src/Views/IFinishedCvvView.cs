/*
 * Describes a completion screen with an image, subtitle and message, the enrolled-stores and CVV
 * button texts, and an icon for the CVV button.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IFinishedCvvView : IView
    {
        string ImageName { get; set; }
        string Subtitle { get; set; }
        string Message { get; set; }
        string EnrolledStoresButtonText { get; set; }
        string CvvButtonText { get; set; }
        string CvvButtonIcon { get; set; }
    }
}
