/*
 * Shows the available product groups with some preselected, both passed in on push. The filter
 * command pops back and returns a clone of the view's selection under PARAM_SELECTED_LIST, the
 * same key used for the incoming selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ProductGroupFilterViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_LIST = 0;
        public static readonly ushort PARAM_SELECTED_LIST = 1;

        public IProductGroupFilterView View { get; set; }

        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                   await NavigationService.PopAsync(PARAM_SELECTED_LIST, View.SelectedProductGroups.Clone()));
            }
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                // Absent parameters default to empty lists, so the view never receives null lists
                // from here.
                View.ProductGroups = navParams.GetValue<List<ProductGroupDto>>(PARAM_LIST, new List<ProductGroupDto>());
                View.SelectedProductGroups = navParams.GetValue<List<ProductGroupDto>>(PARAM_SELECTED_LIST, new List<ProductGroupDto>());
            }
        }
    }
}
