/*
 * Shows the enrolled stores passed in on push and pops when none were passed; OnViewLoaded sets
 * the description text.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class EnrolledStoresViewModel : BaseViewModel
    {
        /// <summary>
        /// This key has no initializer, so its value is 0.
        /// </summary>
        public static readonly ushort PARAM_ENROLLED_STORES;
        /// <summary>
        /// Key that CvvViewModel reads on return to open the selected store's URL.
        /// </summary>
        public static readonly ushort PARAM_STORE_SELECTED = 2;

        public IEnrolledStoresView View { get; set; }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                var enrolledStores = navParams.GetValue<List<EnrolledStoreDto>>(PARAM_ENROLLED_STORES);

                if (enrolledStores == null)
                {
                    NavigationService.Pop();
                    return;
                }

                View.EnrolledStores = enrolledStores;
            }
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.ViewDescription = Strings.EnrolledStoresViewDescription;
        }
    }
}
