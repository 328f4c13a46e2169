/*
 * Holds one TextView for a store list row, as a Java object.
 */
using Android.Widget;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders
{
    public class EnrolledStoreViewHolder : Object
    {
        public TextView TextView { get; set; }
    }
}
