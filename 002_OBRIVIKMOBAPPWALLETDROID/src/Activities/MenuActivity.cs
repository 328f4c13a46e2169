using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// A section's options (My account, Legal, Help, a card's legal documents): the section's
    /// text is the title and each sub-item is a row that runs its command.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MenuActivity : BaseActivity<MenuViewModel>, IMenuView
    {
        #region Fields

        private ListAdapter<ItemList> listAdapter;
        private ItemList menu;
        #endregion

        #region Properties

        /// <summary>
        /// The section shown: its text becomes the title and its sub-list the rows.
        /// </summary>
        public ItemList Menu
        {
            get => menu;
            set
            {
                menu = value;
                Title = value?.Text;
                listAdapter.Update(value?.SubList);
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_menu, string.Empty, Resource.Drawable.ic_back);

            listAdapter = new ListAdapter<ItemList>((position, item, contentView) => GetMenuItemView(this, listAdapter, position, item, contentView));
            FindViewById<ListView>(Resource.Id.menuListView).Adapter = listAdapter;
        }

        /// <summary>
        /// Binds an item_menu row: icon, text and a separator under every row but the last. The
        /// tap runs the command of the item whose text the row shows at that moment, so a
        /// recycled row runs the right command (texts are unique within a menu).
        /// </summary>
        internal static View GetMenuItemView(Context context, ListAdapter<ItemList> adapter, int position, ItemList item, View contentView)
        {
            var colorsService = ServiceLocator.Get<IColorsService>();

            if (contentView == null)
            {
                contentView = LayoutInflater.From(context).Inflate(Resource.Layout.item_menu, null);
                var viewHolder = new MenuItemViewHolder(contentView);
                contentView.Tag = viewHolder;
                viewHolder.ItemView.Click += (s, e) => adapter.ItemList.FirstOrDefault(x => x.Text == viewHolder.TitleLabel.Text)?.Command?.Execute(null);
            }

            var holder = (MenuItemViewHolder)contentView.Tag;

            holder.TitleLabel.Text = item.Text;
            holder.TitleLabel.SetFont(Resource.Font.montserrat_regular, 16);
            holder.TitleLabel.SetTextColor(colorsService.Black.ToColor());
            holder.ImageView.SetImageDrawable(item.ImageName.GetDrawable(colorsService.Complementary.ToColor()));
            holder.SeparatorView.Background = colorsService.BaseLighten40.ToColorDrawable();
            holder.SeparatorView.Visibility = position == adapter.Count - 1 ? ViewStates.Gone : ViewStates.Visible;

            return contentView;
        }
        #endregion
    }
}
