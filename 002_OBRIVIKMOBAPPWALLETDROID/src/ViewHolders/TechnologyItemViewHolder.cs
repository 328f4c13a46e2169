/*
 * Caches the layout, label and image of one technology list item; as a Java.Lang.Object it can be
 * stored where Android expects one, such as a view's Tag.
 */
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders
{
	public class TechnologyItemViewHolder : Object
	{
		public View TechnologyLayout { get; set; }
		public ObrivikLabel TechnologyLabel { get; set; }
		public ImageView TechnologyImageView { get; set; }

		public TechnologyItemViewHolder(View convertView)
		{
			// A null view leaves all three properties null.
			if (convertView == null)
			{
				return;
			}
			this.TechnologyLayout = convertView.FindViewById(Resource.Id.technologyView);
			this.TechnologyLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.technologyLabel);
			this.TechnologyImageView = convertView.FindViewById<ImageView>(Resource.Id.technologyImageView);
		}
	}
}
