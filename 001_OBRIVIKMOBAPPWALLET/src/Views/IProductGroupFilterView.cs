/*
 * Holds all product groups and, as a separate list, the selected ones.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IProductGroupFilterView: IView
    {
        IList<ProductGroupDto> ProductGroups { get; set; }
        IList<ProductGroupDto> SelectedProductGroups { get; set; }
    }
}
