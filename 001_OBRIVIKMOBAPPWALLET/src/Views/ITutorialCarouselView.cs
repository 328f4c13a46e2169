/*
 * Describes a carousel with an instructions text and a list of ItemList pages.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ITutorialCarouselView : IView
    {
        string Instructions { get; set; }
        IList<ItemList> Pages { get; set; }
    }
}
