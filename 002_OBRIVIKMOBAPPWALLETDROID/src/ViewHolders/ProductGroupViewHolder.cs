/*
 * Caches the subviews of one product group row so a list adapter can reuse them. Deriving from
 * Java.Lang.Object lets an instance be stored where Android expects a Java object, such as a
 * view's Tag. The constructor looks each child up once by resource ID.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders
{
	public class ProductGroupViewHolder : Object
	{
		public View MainLayout { get; set; }
		public View CardView { get; set; }
		public ImageView ProductImageView { get; set; }
		public TextView NameLabel { get; set; }
		public View CloseLayout { get; set; }
		public View SeparatorView { get; set; }

		public ProductGroupViewHolder(View contentView)
		{
			// With no content view, every property stays null.
			if (contentView == null)
			{
				return;
			}
			this.MainLayout = contentView.FindViewById(Resource.Id.mainLayout);
			this.CardView = contentView.FindViewById(Resource.Id.cardView);
			this.ProductImageView = contentView.FindViewById<ImageView>(Resource.Id.productImageView);
			this.NameLabel = contentView.FindViewById<TextView>(Resource.Id.nameLabel);
			this.CloseLayout = contentView.FindViewById(Resource.Id.closeLayout);
			this.SeparatorView = contentView.FindViewById(Resource.Id.separatorView);
		}
	}
}
