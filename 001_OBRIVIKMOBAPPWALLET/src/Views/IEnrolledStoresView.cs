/*
 * Holds a description and a list of EnrolledStoreDto; it does not extend IView, so it has no
 * Title.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IEnrolledStoresView
    {
        string ViewDescription { get; set; }
        IList<EnrolledStoreDto> EnrolledStores { get; set; }
    }
}
