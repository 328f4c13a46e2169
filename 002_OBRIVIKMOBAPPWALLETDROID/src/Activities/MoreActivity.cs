using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The More tab: the account, legal and help sections (and rating while this version is
    /// unrated), the social network icons, log out, the version and the copyright.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MoreActivity : BaseActivity<MoreViewModel>, IMoreView
    {
        #region Fields

        /// <summary>
        /// Holds the options; rows are built by MenuActivity's row builder, which also receives
        /// this adapter.
        /// </summary>
        private ListAdapter<ItemList> listAdapter;
        private LinearLayout socialNetworksLy;
        private TextView versionLabel;
        private TextView copyRightLabel;
        /// <summary>
        /// Kept only to answer the getter; the icons on screen are rebuilt from it on every set.
        /// </summary>
        private List<ItemList> socialNetworkList;
        #endregion

        #region Properties

        public string Version
        {
            get => versionLabel.Text;
            set => versionLabel.Text = value;
        }

        public List<ItemList> OptionList
        {
            get => listAdapter.ItemList;
            // Update swaps the adapter's whole list, so the getter then returns the list last
            // passed in.
            set => listAdapter.Update(value);
        }

        /// <summary>
        /// Each network is an icon without text that runs its command when tapped.
        /// </summary>
        public List<ItemList> SocialNetworkList
        {
            get => socialNetworkList;
            set
            {
                socialNetworkList = value;
                // Clearing first stops icons from piling up when the list is set again; a null
                // list just leaves the row empty.
                socialNetworksLy.RemoveAllViews();
                value?.ForEach(item => socialNetworksLy.AddView(GetSocialNetworkItem(item)));
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_more, StringsService.MoreViewTitle, Resource.Drawable.ic_back);

            // The lambda reads the listAdapter field only when a row is drawn, and by then the
            // field is assigned. That is why the adapter can pass itself to the row builder it is
            // created with.
            listAdapter = new ListAdapter<ItemList>((position, item, contentView) => MenuActivity.GetMenuItemView(this, listAdapter, position, item, contentView));
            FindViewById<ListView>(Resource.Id.optionsListView).Adapter = listAdapter;

            socialNetworksLy = FindViewById<LinearLayout>(Resource.Id.socialNetworksLy);
            versionLabel = FindViewById<TextView>(Resource.Id.versionLabel);
            copyRightLabel = FindViewById<TextView>(Resource.Id.copyRightLabel);

            FindViewById<ObrivikButton>(Resource.Id.closeSessionButton).OnClickCommand = ViewModel.CloseSessionCommand;
        }

        /// <summary>
        /// Takes the item out of the shown options; an item not shown (or null) changes nothing.
        /// </summary>
        public void RemoveOptionList(ItemList itemList)
        {
            // Contains is checked first, so an item that is not shown causes no update of the
            // list.
            if (itemList != null && listAdapter.ItemList.Contains(itemList))
            {
                // A copy is edited rather than the adapter's own list, and the copy becomes the
                // new list through Update.
                var options = new List<ItemList>(listAdapter.ItemList);
                options.Remove(itemList);
                listAdapter.Update(options);
            }
        }

        public void SetCopyRightLabelText(string text)
        {
            copyRightLabel.Text = text;
        }

        private ImageView GetSocialNetworkItem(ItemList item)
        {
            var imageView = new ImageView(this);
            // Each icon is 40 dp in layout size and tinted in the complementary colour.
            imageView.SetLinearLayoutParameters(40.DpsToPixels(this));
            imageView.SetPadding(8, 8, 8, 8, this);
            imageView.SetImageDrawable(item.ImageName.GetDrawable(ColorsService.Complementary.ToColor()));
            // An item without a command still shows but does nothing when tapped.
            imageView.Click += (s, e) => item.Command?.Execute(null);
            return imageView;
        }
        #endregion
    }
}
