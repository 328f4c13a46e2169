using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Tutorial carousel view model.
    /// </summary>
    public class TutorialCarouselViewModel : BaseViewModel
    {
        /// <summary>
        /// The data parameter.
        /// </summary>
        public static readonly ushort PARAM_DATA = 0;

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        public ITutorialCarouselView View { get; set; }

        /// <summary>
        /// Methods that executes when transitioning from or to another view model.
        /// </summary>
        /// <param name="navParams">Navigation parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            // Only a fresh push loads pages; returning to this screen keeps what is already shown.
            if (navParams.IsPushed())
            {
                TutorialData pageList = navParams?.GetValue<TutorialData>(PARAM_DATA);
                // Without data there is nothing to show, so the screen closes at once.
                if (pageList == null)
                {
                    NavigationService.Pop();
                    return;
                }

                View.Instructions = pageList.Instructions;
                View.Pages = pageList.Pages;
            }
        }
    }
}
