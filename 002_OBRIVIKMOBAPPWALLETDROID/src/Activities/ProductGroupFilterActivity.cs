/*
 * Lists the product groups for ProductGroupFilterViewModel and keeps the user's current selection
 * in this activity. The view model sets ProductGroups and the starting SelectedProductGroups. The
 * filter button runs FilterCommand, which reads the selection back. Rows are built and recycled by
 * CreateProductGroupView. A tap goes to ToggleSelection, which edits the selection and redraws the
 * list, and each redraw works out from the selection whether a row shows as selected.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The product groups of the user's cards; a tap selects or unselects a group (a selected row
    /// shows its close mark) and the filter button returns the selection to the map.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductGroupFilterActivity : BaseActivity<ProductGroupFilterViewModel>, IProductGroupFilterView
    {
        #region Fields

        ListAdapter<ProductGroupDto> listAdapter;
        /// <summary>
        /// Starts empty, so every row draws unselected until the view model sets a selection.
        /// </summary>
        List<ProductGroupDto> selectedProductGroups = new List<ProductGroupDto>();
        #endregion

        #region Properties

        /// <summary>
        /// Update replaces the whole list of groups the adapter draws.
        /// </summary>
        public IList<ProductGroupDto> ProductGroups { get => listAdapter.ItemList; set => listAdapter.Update(value); }

        /// <summary>
        /// Groups are matched by identifier, since the selection comes back as copies.
        /// </summary>
        public IList<ProductGroupDto> SelectedProductGroups
        {
            get => selectedProductGroups;
            set
            {
                // A copy is kept, so toggling never changes the list the caller passed; null
                // becomes an empty selection.
                selectedProductGroups = value?.ToList() ?? new List<ProductGroupDto>();
                // Redraws the rows so the new selection shows at once.
                listAdapter.NotifyDataSetChanged();
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_product_group_filter, StringsService.MapViewProducts, Resource.Drawable.ic_close);

            var listView = FindViewById<ListView>(Resource.Id.listView);
            // The field is assigned in the same statement, so the row builder can read
            // listAdapter.Count when rows are drawn.
            listView.Adapter = listAdapter = new ListAdapter<ProductGroupDto>(CreateProductGroupView);

            var filterButton = FindViewById<ObrivikButton>(Resource.Id.filterButton);
            filterButton.OnClickCommand = ViewModel.FilterCommand;
        }

        View CreateProductGroupView(int index, ProductGroupDto productGroup, View contentView)
        {
            // Only a new row is inflated and given its holder and click handler. A recycled row
            // keeps both, so the handler is added once per row view.
            if (contentView == null)
            {
                contentView = LayoutInflater.From(this).Inflate(Resource.Layout.item_product_group, null);
                var viewHolder = new ProductGroupViewHolder(contentView);
                contentView.Tag = viewHolder;
                // The row's main layout holds the identifier of the group it shows, so a recycled
                // row toggles its current group.
                viewHolder.MainLayout.Click += (s, e) => ToggleSelection((int)viewHolder.MainLayout.Tag);
            }

            var holder = (ProductGroupViewHolder)contentView.Tag;
            // Updated on every draw, so the click handler reads the group this row shows now.
            holder.MainLayout.Tag = productGroup.Identifier;

            // Matched by Identifier, so a selected copy with identifier 3 still marks the listed
            // group 3.
            var isSelected = selectedProductGroups.Any(x => x.Identifier == productGroup.Identifier);

            holder.NameLabel.Text = productGroup.GetName();
            holder.NameLabel.SetFont(isSelected ? Resource.Font.montserrat_bold : Resource.Font.montserrat_regular, 14);
            holder.NameLabel.SetTextColor((isSelected ? ColorsService.Complementary : ColorsService.Base).ToColor());
            holder.ProductImageView.SetImageDrawable(productGroup.GetImageName().GetDrawable());
            holder.CloseLayout.Background = Resource.Drawable.ic_close.GetDrawable(ColorsService.Complementary.ToColor());
            holder.CloseLayout.Visibility = isSelected ? ViewStates.Visible : ViewStates.Gone;
            holder.SeparatorView.SetBackgroundColor(ColorsService.BaseLighten20.ToColor());
            // The last row has no separator; with 4 groups, indexes 0 to 2 show one and index 3
            // hides it.
            holder.SeparatorView.Visibility = index < listAdapter.Count - 1 ? ViewStates.Visible : ViewStates.Gone;

            return contentView;
        }

        void ToggleSelection(int identifier)
        {
            // RemoveAll returns how many entries it dropped, and 0 means the group was not
            // selected. In that case the group is added from the current list, which leaves at
            // most one entry per identifier.
            if (selectedProductGroups.RemoveAll(x => x.Identifier == identifier) == 0)
            {
                selectedProductGroups.Add(listAdapter.ItemList.First(x => x.Identifier == identifier));
            }

            // Redraws every row, so fonts, colours and close marks follow the new selection.
            listAdapter.NotifyDataSetChanged();
        }
        #endregion
    }
}
