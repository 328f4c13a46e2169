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
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The online stores where the dynamic CVV is accepted. Picking a store closes the list and hands the store
    /// back to the screen below (the CVV screen opens its link).
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EnrolledStoresActivity : BaseActivity<EnrolledStoresViewModel>, IEnrolledStoresView
    {
        #region Fields

        private ObrivikLabel descriptionLabel;
        private ListAdapter<EnrolledStoreDto> listAdapter;
        #endregion

        #region Properties

        public string ViewDescription
        {
            get => descriptionLabel.Text;
            set => descriptionLabel.Text = value;
        }

        /// <summary>
        /// Assigning replaces the adapter's whole list with a copy of the given stores.
        /// </summary>
        public IList<EnrolledStoreDto> EnrolledStores
        {
            get => listAdapter.ItemList;
            set => listAdapter.Update(value);
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_enrolled_stores, StringsService.CvvViewStoresButton, Resource.Drawable.ic_close);

            descriptionLabel = FindViewById<ObrivikLabel>(Resource.Id.descriptionLabel);
            var listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Adapter = listAdapter = new ListAdapter<EnrolledStoreDto>(CreateStoreView);
        }

        View CreateStoreView(int index, EnrolledStoreDto store, View contentView)
        {
            if (contentView == null)
            {
                contentView = LayoutInflater.From(this).Inflate(Resource.Layout.item_enrolled_store, null);
                var viewHolder = new EnrolledStoreViewHolder { TextView = (TextView)contentView };
                contentView.Tag = viewHolder;
                // A recycled row shows another store, so the store is looked up by the name the row
                // shows when it is tapped.
                contentView.Click += (s, e) => OnStoreSelected(listAdapter.ItemList.First(x => x.Name == viewHolder.TextView.Text));
            }

            var holder = (EnrolledStoreViewHolder)contentView.Tag;

            holder.TextView.Text = store.Name;
            holder.TextView.SetFont(Resource.Font.montserrat_regular, 16);
            holder.TextView.SetTextColor(ColorsService.Black.ToColor());

            return contentView;
        }

        static void OnStoreSelected(EnrolledStoreDto store) =>
            ServiceLocator.Get<INavigationService>().Pop(EnrolledStoresViewModel.PARAM_STORE_SELECTED, store);
        #endregion
    }
}
