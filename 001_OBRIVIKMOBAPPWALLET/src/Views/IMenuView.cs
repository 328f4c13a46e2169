/*
 * Describes a view whose content is a single ItemList menu.
 */
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IMenuView : IView
    {
        ItemList Menu { get; set; }
    }
}
