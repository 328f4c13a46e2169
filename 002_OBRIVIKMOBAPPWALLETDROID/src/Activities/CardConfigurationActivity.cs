/*
 * Android screen that shows one card's configuration. The view model pushes the card number, its
 * colors, the product image and a list of configuration entries through the ICardConfigurationView
 * properties, and the activity applies each one to its views. OnCreate has to run first, because
 * it loads the layout and creates cardNumberLabel and listAdapter, which the property setters use.
 * Each entry becomes a recycled row built by CreateConfigurationView. Entries with a sub-list get
 * nested option rows from LoadOptionList and GetOptionItem, and tapping a row or an option
 * executes that item's command.
 */
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using AndroidX.Core.Content;
using Google.Android.Material.Switch;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CardConfigurationActivity : BaseActivity<CardConfigurationViewModel>, OBRIVIK.MOB.APP.WALLET.Views.ICardConfigurationView
    {
        ListAdapter<ItemList> listAdapter;
        ObrivikLabel cardNumberLabel;

        string cardNumberColorString;
        public string CardNumber { get { return cardNumberLabel.Text; } set { cardNumberLabel.Text = value; } }
        /// <summary>
        /// The backing field is updated only after the color has been applied to the label.
        /// </summary>
        public string CardNumberColorString { get { return cardNumberColorString; } set { cardNumberLabel.SetTextColor(value.ToColor()); cardNumberColorString = value; } }

        string cardProductImageName;
        /// <summary>
        /// The image view is looked up again on every set, so this setter only works once the
        /// layout is loaded.
        /// </summary>
        public string CardProductImageName { get { return cardProductImageName; } set { var imageView = FindViewById<ImageView>(Resource.Id.productImageView); imageView.Background = value.GetDrawable(); cardProductImageName = value; } }

        string cardProductImageColorString;
        /// <summary>
        /// Tints whatever drawable the CardProductImageName setter placed as the background, so
        /// that image should be set before this color.
        /// </summary>
        public string CardProductImageColorString { get { return cardProductImageColorString; } set { var imageView = FindViewById<ImageView>(Resource.Id.productImageView); imageView.Background.WithTint(value.ToColor()); cardProductImageColorString = value; } }

        /// <summary>
        /// The setter hands the adapter a fresh List copy built with ToList; the getter returns the
        /// adapter's own list.
        /// </summary>
        public IList<ItemList> Configurations { get { return listAdapter.ItemList; } set { listAdapter.Update(value.ToList()); } }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_card_configuration, StringsService.CardConfigTitle, Resource.Drawable.ic_close);
            cardNumberLabel = FindViewById<ObrivikLabel>(Resource.Id.cardNumberLabel);
            var listView = FindViewById<ListView>(Resource.Id.listView);
            // The adapter calls CreateConfigurationView for each visible row and passes in a
            // recycled view when one is available.
            listView.Adapter = listAdapter = new ListAdapter<ItemList>(CreateConfigurationView);
        }

        /// <summary>
        /// A null contentView means a new row must be inflated; otherwise the row's view holder is
        /// read back from its Tag.
        /// </summary>
        View CreateConfigurationView(int index, ItemList item, View contentView)
        {
            if (contentView == null)
            {
                contentView = LayoutInflater.From(this).Inflate(Resource.Layout.item_card_configuration, null);
                var viewHolder = new CardConfigurationItemViewHolder(contentView);
                contentView.Tag = viewHolder;
                // The click handler is attached only when the row is first inflated; it looks the
                // command up by the title currently shown in the row so a recycled row runs the
                // command of the entry it now displays, and titles are expected to be unique.
                viewHolder.ItemView.Click += (s, e) => listAdapter.ItemList.First(x => x.Text == viewHolder.TitleLabel.Text).Command.Execute();
            }

            var holder = (CardConfigurationItemViewHolder)contentView.Tag;

            holder.TitleLabel.Text = item.Text;
            holder.TitleLabel.SetFont(Resource.Font.montserrat_bold, 16);
            holder.TitleLabel.SetTextColor(ColorsService.Black.ToColor());
            holder.ImageView.SetImageDrawable(item.ImageName.GetDrawable(ColorsService.Complementary.ToColor()));

            // Rows without a sub-list clear their nested container, so a recycled row never keeps
            // options from the entry it showed before.
            if (holder.SubListItemView != null && item.SubList != null)
            {
                LoadOptionList(holder.SubListItemView, item.SubList.ToList());
            }
            else
            {
                holder.SubListItemView?.RemoveAllViews();
            }

            holder.ItemView.SetBackgroundColor(ColorsService.White.ToColor());
            // Outline with a 10 dp corner radius, converted to pixels for this context.
            holder.ItemView.OutlineProvider = new RoundedCornerViewOutlineProvider(10.DpsToPixels(this));

            return contentView;
        }

        /// <summary>
        /// Clears the container first so that rebinding a row does not append duplicates. Each
        /// option is preceded by a one-unit separator, so three options give six children.
        /// </summary>
        void LoadOptionList(ViewGroup viewGroup, List<ItemList> appOptionList)
        {
            viewGroup.RemoveAllViews();

            appOptionList.ForEach(x =>
            {
                viewGroup.AddSeparator(1, this);
                viewGroup.SetBackgroundColor(ColorsService.BaseLighten40.ToColor());
                viewGroup.AddView(GetOptionItem(x.ImageName.GetDrawable(), x.Text, x.Command));
            });
        }

        /// <summary>
        /// Builds one horizontal option row 49 dp tall: a 20-unit spacer, a title with width 0 and
        /// weight 1 that fills the remaining space, a 24 dp icon, and another 20-unit spacer.
        /// </summary>
        View GetOptionItem(Drawable drawable, string text, System.Windows.Input.ICommand command)
        {
            var mainLayout = new LinearLayout(this) { };
            // A width of -1 is MatchParent, so the row spans the full width of the container.
            mainLayout.SetLayoutParams(-1, 49.DpsToPixels(this));
            mainLayout.SetGravity(GravityFlags.CenterVertical);
            mainLayout.Background = ColorsService.White.ToColorDrawable();

            var imageView = new ImageView(this);
            imageView.SetLinearLayoutParameters(24.DpsToPixels());
            imageView.SetImageDrawable(drawable.WithTint(ColorsService.Complementary.ToColor()));

            var titleView = new TextView(this);
            titleView.SetLinearLayoutParameters(0, LinearLayout.LayoutParams.WrapContent, 1);
            titleView.Text = text;
            titleView.SetTextColor(ColorsService.Black.ToColor());
            titleView.SetFont(Resource.Font.montserrat_regular, 16);
            titleView.TextAlignment = TextAlignment.TextStart;
            titleView.SetPadding(20, 0, 0, 0, this);

            var separatorView = new LinearLayout(this) { Background = ColorsService.BaseLighten40.ToColorDrawable() };
            separatorView.SetLayoutParams(-1, 5.DpsToPixels(this));

            mainLayout.AddSeparator(20, this);
            mainLayout.AddView(titleView);
            mainLayout.AddView(imageView);
            mainLayout.AddSeparator(20, this);

            // Executes the command with a null parameter; if the item has no command, the tap is
            // ignored.
            mainLayout.Click += (s, e) => command?.Execute(null);

            return mainLayout;
        }

        /// <summary>
        /// Scales the transparency fraction to an alpha byte. For example, 0.5 gives 255 × 0.5 =
        /// 127.5, which the cast truncates to 127. The result replaces the card view's whole
        /// background with a plain color.
        /// </summary>
        public void SetColorAndTransparency(string colorString, float transparency)
        {
            var color = colorString.ToColor();
            color.A = (byte)(255f * transparency);
            FindViewById(Resource.Id.cardView).Background = new Android.Graphics.Drawables.ColorDrawable(color);
        }
    }
}
