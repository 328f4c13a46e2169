using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// The view model for MenuPage.
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        /// <summary>
        /// The PARAM_OPTIONS parameter key. 
        /// </summary>
        public static readonly ushort PARAM_OPTIONS = 0;

        /// <summary>
        /// Gets or sets the <see cref="IMenuView"/> for this <see cref="MenuViewModel"/>.
        /// </summary>
        public IMenuView View { get; set; }

        /// <summary>
        /// When the view model navigated to this view model.
        /// </summary>
        /// <param name="navParams">The current navigation parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Only a pushed arrival reads the options; a return from a deeper page keeps the menu
            // already shown.
            if (navParams != null && navParams.IsPushed())
            {
                ItemList item = navParams.GetValue<ItemList>(PARAM_OPTIONS);

                // Without an item there is nothing to show, so the page leaves at once.
                if (item == null)
                {
                    NavigationService.Pop();
                    return;
                }

                // The item's own command runs before its sub-list is bound to the view.
                if(item.Command != null)
                    item.Command.Execute(item);

                View.Menu = item;
            }
        }
    }
}
