/*
 * Feeds a RecyclerView with card rows. OnCreateViewHolder inflates a row, applies its fixed
 * styling and wires the click handlers; OnBindCardViewHolder then fills the row from the CardDto
 * at its position through a chain of Handle methods whose order matters, because the plastic-less
 * step runs last and overrides what the error step set. Handlers never capture a position: at tap
 * time GetCardTapped finds the card whose list mask equals the row's displayed card number and
 * passes it to one of the ICommand properties the owner assigns. Every created holder is also kept
 * in viewHolders, so SetReordering can slide all rows sideways and show their drag handle at once.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using AView = Android.Views.View;
using DroidExtensions = OBRIVIK.MOB.APP.WALLET.Helpers.Extensions;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class CardAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Used to inflate rows, convert dp to pixels and build round drawables.
        /// </summary>
        private readonly Context context;
        /// <summary>
        /// Holds every holder ever created. Each is added in OnCreateViewHolder and never removed,
        /// so SetReordering reaches off-screen and recycled rows as well as visible ones.
        /// </summary>
        private readonly List<CardViewHolder> viewHolders;
        /// <summary>
        /// Set by SetReordering; while it is true, long presses are ignored.
        /// </summary>
        private bool isReordering;

        /// <summary>
        /// Expression-bodied, so the service is looked up through ServiceLocator on every access
        /// rather than cached.
        /// </summary>
        private static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();
        private static IStringsService StringsService => ServiceLocator.Get<IStringsService>();

        /// <summary>
        /// The list object passed to the constructor is stored as is, so the in-place clear and
        /// refill in Update also changes the caller's list.
        /// </summary>
        public List<CardDto> ItemList { get; private set; }
        public override int ItemCount => ItemList.Count;

        /// <summary>
        /// These commands are assigned by the adapter's owner and run from the row handlers wired
        /// in OnCreateViewHolder, with the card found by GetCardTapped as the parameter.
        /// </summary>
        public System.Windows.Input.ICommand OnCardTappedCommand { get; set; }
        public System.Windows.Input.ICommand OnSmsBalanceCommand { get; set; }
        public System.Windows.Input.ICommand OnUpdateCommand { get; set; }
        public System.Windows.Input.ICommand OnLongPressCommand { get; set; }
        public System.Windows.Input.ICommand OnLockCommand { get; set; }
        public System.Windows.Input.ICommand OnLandingInfoCommand { get; set; }
        public System.Windows.Input.ICommand OnActivateCommand { get; set; }

        public CardAdapter(List<CardDto> cards, Context context)
        {
            ItemList = cards;
            this.context = context;
            this.viewHolders = new List<CardViewHolder>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Only CardViewHolder instances are bound; OnCreateViewHolder creates no other kind.
            if (holder is CardViewHolder itemHolder)
            {
               OnBindCardViewHolder(itemHolder, position);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with no parent, so the row is not attached until the RecyclerView adds it.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.item_card, null);
            var holder = new CardViewHolder(view);

            // An empty handler still makes the top layout clickable, so taps on it are handled
            // there and run no command.
            holder.TopLayout.Click += (s, e) => {};
            // Each handler resolves the card when tapped instead of capturing the position, so it
            // stays correct after the holder is rebound to another card.
            holder.CardLayout.Click += (s, e) => OnCardTappedCommand?.Execute(GetCardTapped(holder));
            holder.ErrorButton.Click += (s, e) => 
            {
                // GetCardTapped can return null when no card's mask matches the label, and the
                // tap is then ignored.
                CardDto dto = this.GetCardTapped(holder);
                if (dto == null) return;

                // The order of checks sets the priority. A NoPlasticLessBalance error offers the
                // SMS balance even for an inactive plastic-less card; otherwise an inactive
                // plastic-less card goes to activation, and any other case goes to update.
                if (dto.ErrorType == ApiResponseType.NoPlasticLessBalance)
                {
                    OnSmsBalanceCommand?.Execute(this.GetCardTapped(holder));
                }
                else if (dto.IsInactivePlasticLessCard())
                {
                    OnActivateCommand?.Execute(dto);
                }
                else
                {
                    OnUpdateCommand?.Execute(this.GetCardTapped(holder));
                }
            };
            // Both the card and the top layout start the same long-press path, which OnLongPressed
            // blocks during reordering.
            holder.CardLayout.LongClick += (s, e) => OnLongPressed(holder);
            holder.TopLayout.LongClick += (s, e) => OnLongPressed(holder);
            holder.LockedToggleButton.Click += (s, e) => OnLockCommand?.Execute(GetCardTapped(holder));

            /*Customizing*/
            var complementaryColor = ColorsService.Complementary.ToColor();
            holder.ProgressView.IndeterminateTintList = ColorStateList.ValueOf(complementaryColor);
            holder.ErrorLabel.SetFont(Resource.Font.montserrat_medium, 12);
            holder.ErrorLabel.SetBackgroundColor(complementaryColor);
            holder.ErrorLabel.SetTextColor(ColorsService.White.ToColor());
            holder.ErrorButton.SetRoundDrawable(complementaryColor, context.DpsToPixels(15), context);
            holder.ErrorButtonText.SetFont(Resource.Font.montserrat_medium, 12);
            holder.ErrorButtonText.SetTextColor(complementaryColor);
            holder.LastUpdateLabel.SetFont(Resource.Font.montserrat_medium, 10);
            holder.LastUpdateLabel.SetTextColor(ColorsService.Primary.ToColor());
            holder.LastUpdateValue.SetFont(Resource.Font.montserrat_light, 10);
            holder.LastUpdateValue.SetTextColor(ColorsService.Primary.ToColor());
            holder.StatusLabel.SetFont(Resource.Font.montserrat_medium, 15);
            holder.StatusLabel.SetTextColor(ColorsService.Primary.ToColor());
            holder.CardInfoIconImageView.SetImageDrawable("ic_info".GetDrawable(ColorsService.DeepBlue.ToColor()));
            holder.CardInfoIconImageView.Click += (s, e) => OnLandingInfoCommand.Execute(GetCardTapped(holder));
            
            // Kept so that SetReordering can move this row later.
            this.viewHolders.Add(holder);
            return holder;
        }

        private void OnLongPressed(CardViewHolder holder)
        {
            if (this.isReordering) return;
            OnLongPressCommand?.Execute(GetCardTapped(holder));
        }

        /// <summary>
        /// Stores the flag and slides the content of every created holder. Entering reorder mode
        /// shows the burger handle and moves the layouts left; leaving it hides the handle and
        /// moves them back to 16 dp.
        /// </summary>
        public void SetReordering(bool isReordering)
        {
            this.isReordering = isReordering;
            int dps16 = context.DpsToPixels(16);
            this.viewHolders.ForEach(x => {
                if (x is CardViewHolder itemHolder)
                {
                    itemHolder.burgerView.Visibility = isReordering ? ViewStates.Visible : ViewStates.Invisible;
                    // In reorder mode the offset pulls the content left by the gap between the
                    // handle and the right edge, less 16 dp. With a 1000 px content view, the
                    // handle at x = 880 and 16 dp = 48 px, offsetX is -(1000 - 880 - 48) = -72;
                    // outside reorder mode it is 48.
                    float offsetX = isReordering ? -(itemHolder.ContentView.Width - itemHolder.burgerView.GetX() - dps16) : dps16;
                    // Only layouts that are currently visible are moved.
                    if (itemHolder.CardLayout.Visibility == ViewStates.Visible)
                    {
                        itemHolder.CardLayout.MoveOnX(offsetX);
                    }
                    if (itemHolder.TopLayout.Visibility == ViewStates.Visible)
                    {
                        itemHolder.TopLayout.MoveOnX(offsetX);
                    }
                }
            });
        }

        /// <summary>
        /// Matches by the masked number shown on the row, not by position. If several cards share a
        /// mask, the first one wins; null is returned when none matches.
        /// </summary>
        private CardDto GetCardTapped(CardViewHolder holder)
        {
            return this.ItemList.FirstOrDefault(x => x.GetMaskForList() == holder.CardNumberLabel.Text);
        }

        public void Update(IEnumerable<CardDto> itemList)
        {
            // Clears and refills the stored list in place, then NotifyDataSetChanged rebinds every
            // visible row.
            this.ItemList.Clear();
            this.ItemList?.AddRange(itemList);
            this.NotifyDataSetChanged();
        }

        private void OnBindCardViewHolder(CardViewHolder holder, int position)
        {
            // Step order matters: HandleCardError resets the error strip, top layout and image
            // visibilities on every bind. HandlePlasticLess runs after it, so an inactive
            // plastic-less card's activation strip replaces those settings.
            CardDto dto = this.ItemList[position];

            holder.ProgressLayout.Visibility = dto.ShowProgress ? ViewStates.Visible : ViewStates.Gone;
            holder.MasterCardIconImageView.Visibility = dto.IsFintech ? ViewStates.Visible : ViewStates.Invisible;
            holder.CardNumberLabel.Text = dto.GetMaskForList();
            this.HandleCardBalance(holder, dto);
            this.HandleCardProductAndFactory(holder, dto);
            HandleCardStatus(holder, dto);
            this.HandleCardError(holder, dto);

            // Fleet cards show their payment-method images and a white card number; other cards
            // hide that layout and use white only for bus cards.
            if (dto.IsFleetVeltalix())
            {
                ConfigureCardToFleed(holder, dto.GetCardImageFleet());
            }
            else
            {
                holder.CardPaymentMethodsLayout.Visibility = ViewStates.Invisible;
                holder.CardNumberLabel.SetTextColor(dto.IsCardBus() ? ColorsService.White.ToColor() : ColorsService.Primary.ToColor());
            }

            this.HandlePlasticLess(holder, dto);
        }

        /// <summary>
        /// There are three outcomes. A card that is not plastic-less hides the plastic-less icon,
        /// and an active plastic-less card shows it. An inactive plastic-less card hides it and
        /// turns the error strip into an activation prompt, which the ErrorButton handler routes to
        /// OnActivateCommand unless the card's ErrorType is NoPlasticLessBalance.
        /// </summary>
        private void HandlePlasticLess(CardViewHolder holder, CardDto card)
        {
            if (!card.IsPlasticLessCard())
            {
                holder.PlasticLessImageView.Visibility = ViewStates.Invisible;
                return;
            }

            if (!card.IsInactivePlasticLessCard())
            {
                holder.PlasticLessImageView.Visibility = ViewStates.Visible;
                return;
            }
            
            holder.PlasticLessImageView.Visibility = ViewStates.Invisible;
            // The Secondary color marks the activation prompt. HandleCardError restores
            // Complementary on the next bind, so a recycled holder does not keep this color.
            var colorSecondary = ColorsService.Secondary;

            holder.ErrorLabel.SetBackgroundColor(colorSecondary.ToColor());
            holder.ErrorLabel.Text = StringsService.PlasticLessCardInactive;
            holder.ErrorButton.SetRoundDrawable(colorSecondary.ToColor(), context.DpsToPixels(15), context);
            holder.ErrorImageButton.SetImageDrawable("ic_on".GetDrawable(ColorsService.White.ToColor()));
            holder.ErrorButtonText.SetTextColor(colorSecondary.ToColor());
            holder.ErrorButtonText.Text = StringsService.PlasticLessCardActivateButton;

            holder.ErrorLayout.Visibility = ViewStates.Visible;
            // These visibilities, like those of the product image and the lock switch below, are
            // chosen from ShowProgress (the switch also from CanLock) and override what
            // HandleCardError chose.
            holder.ErrorLabel.Visibility = DroidExtensions.Selector(card.ShowProgress, ViewStates.Invisible, ViewStates.Visible);
            holder.ErrorButton.Visibility = DroidExtensions.Selector(card.ShowProgress, ViewStates.Invisible, ViewStates.Visible);
            holder.ErrorButtonText.Visibility = DroidExtensions.Selector(card.ShowProgress, ViewStates.Invisible, ViewStates.Visible);

            holder.TopLayout.Visibility = ViewStates.Visible;
            holder.FactoryImageView.Visibility = ViewStates.Invisible;
            holder.ProductImageView.Visibility = DroidExtensions.Selector(card.ShowProgress, ViewStates.Visible, ViewStates.Invisible);

            holder.SwitchLayout.Visibility = DroidExtensions.Selector(card.ShowProgress || !card.CanLock(), ViewStates.Invisible, ViewStates.Visible);
        }

        /// <summary>
        /// With more than one image, the first and last go into slots one and two joined by the
        /// plus sign, so with three or more images the middle ones are not shown. With one image it
        /// goes into slot two, and slot one and the plus are gone. With none, FirstOrDefault yields
        /// null and the null-conditional passes null to SetImageDrawable.
        /// </summary>
        private static void ConfigureCardToFleed(CardViewHolder holder, ICollection<string> cardImages)
        {
            holder.CardPaymentMethodsLayout.Visibility = ViewStates.Visible;
            holder.CardNumberLabel.SetTextColor(ColorsService.White.ToColor());
            if (cardImages.Count > 1)
            {
                holder.CardPaymedMethodOneImage.Visibility = ViewStates.Visible;
                holder.ImgPlusInLayout.Visibility = ViewStates.Visible;
                holder.CardPaymedMethodOneImage.SetImageDrawable(cardImages.FirstOrDefault()?.GetDrawable());
                holder.CardPaymedMethodTwoImage.SetImageDrawable(cardImages.LastOrDefault()?.GetDrawable());
            }
            else
            {
                holder.ImgPlusInLayout.Visibility = ViewStates.Gone;
                holder.CardPaymedMethodOneImage.Visibility = ViewStates.Gone;
                holder.CardPaymedMethodTwoImage.SetImageDrawable(cardImages.FirstOrDefault()?.GetDrawable());
            }
        }

        private void HandleCardError(CardViewHolder holder, CardDto card)
        {
            // hasError is true when Error is null or empty, so isNormal means that error text is
            // present and no progress is shown.
            bool hasError = string.IsNullOrEmpty(card.Error);
            bool isNormal = !hasError && !card.ShowProgress;
            // Every error view is reset here, not only when there is error text, because holders
            // are recycled and HandlePlasticLess may have recolored them for another card.
            var color = ColorsService.Complementary;

            holder.ErrorLabel.SetBackgroundColor(color.ToColor());
            holder.ErrorLabel.Text = hasError ? string.Empty : card.Error;
            holder.ErrorButton.SetRoundDrawable(color.ToColor(), context.DpsToPixels(15), context);
            holder.ErrorImageButton.SetImageDrawable(card.ErrorImageName.GetDrawable(ColorsService.White.ToColor()));
            holder.ErrorButtonText.SetTextColor(color.ToColor());
            holder.ErrorButtonText.Text = card.ErrorInstruction;

            holder.ErrorLayout.Visibility = DroidExtensions.Selector(hasError, ViewStates.Gone, ViewStates.Visible);
            holder.ErrorLabel.Visibility = DroidExtensions.Selector(isNormal, ViewStates.Visible, ViewStates.Gone);

            // The top layout's visibility is chosen from ShowProgress and whether error text
            // exists; the lock switch's is chosen from isNormal and CanLock.
            holder.TopLayout.Visibility = DroidExtensions.Selector(card.ShowProgress || !hasError, ViewStates.Visible, ViewStates.Gone);
            holder.FactoryImageView.Visibility = DroidExtensions.Selector(isNormal, ViewStates.Invisible, ViewStates.Visible);
            holder.ProductImageView.Visibility = DroidExtensions.Selector(isNormal, ViewStates.Invisible, ViewStates.Visible);
            holder.SwitchLayout.Visibility = DroidExtensions.Selector(isNormal || !card.CanLock(), ViewStates.Invisible, ViewStates.Visible);
        }

        /// <summary>
        /// Splits the balance string into symbol, integer, separator, decimal and currency labels.
        /// Cards whose status is not Active, Lock or Unlock get a red status badge instead and no
        /// balance.
        /// </summary>
        private void HandleCardBalance(CardViewHolder holder, CardDto card)
        {
            Drawable background = Resource.Drawable.balance_background.GetDrawable(ColorsService.White.ToColor());
            holder.BalanceLayout.Background = background;
            string newBalance = card.Balance;

            if (HideStateView(card))
            {
                holder.StatusInLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                // Clearing the balance here makes the status badge replace the amount.
                newBalance = null;
                holder.StatusInLayout.Visibility = ViewStates.Visible;
                var colorRed = ColorsService.Red;
                holder.StatusInView.SetRoundDrawable(colorRed.ToColor(), context.DpsToPixels(5), context);
                holder.StatusInLabel.Text = card.StatusText;
            }

            // A null balance, whether from the card or from the branch above, empties every amount
            // label and hides the last-update row, so a recycled row shows no old figures.
            if (newBalance == null)
            {
                holder.CardholderLabel.Text = string.Empty;
                holder.AmountSymbolLabel.Text = string.Empty;
                holder.AmountIntegerLabel.Text = string.Empty;
                holder.AmountIntegerSeparatorLabel.Text = string.Empty;
                holder.AmountDecimalLabel.Text = string.Empty;
                holder.AmountCurrencyLabel.Text = string.Empty;
                holder.UpdateLabelLayout.Visibility = ViewStates.Gone;
                return;
            }

            holder.CardholderLabel.Text = card.GetCardTypeLabel();
            holder.AmountSymbolLabel.Text = newBalance.GetAmountSymbol();
            holder.AmountIntegerLabel.Text = newBalance.GetAmountInteger();
            holder.AmountIntegerSeparatorLabel.Text = newBalance.GetAmountDecimalSeparator();
            holder.AmountDecimalLabel.Text = newBalance.GetAmountDecimal();
            holder.AmountCurrencyLabel.Text = newBalance.GetAmountCurrency();
            // The last-update row appears only when LastUpdate has text.
            holder.UpdateLabelLayout.Visibility = DroidExtensions.Selector(string.IsNullOrEmpty(card.LastUpdate), ViewStates.Gone, ViewStates.Visible);
            holder.LastUpdateValue.Text = card.LastUpdate;
            holder.LastUpdateLabel.Text = StringsService.UpdateLabel;
        }

        private void HandleCardProductAndFactory(CardViewHolder holder, CardDto card)
        {
            // Tag cards use TAG_TC_4 and others use their product color string; the factory checks
            // below override both for Bonos, AbarrotesTotales and SelvoFen.
            Color productColor = (card.IsTag() ? ColorsService.TAG_TC_4 : card.GetProductColorString()).ToColor();
            string productImage = card.GetProductImageName();
            if (productImage != null)
            {
                holder.ProductImageView.Background = productImage.GetDrawable();
            }
            holder.FactoryImageView.Background = card.GetFactoryImageName().GetDrawable();

            if (card.Factory == CardFactory.Bonos)
            {
                productColor = ColorsService.Maquila_PRIVARIA.ToColor();
                // Bonos and SelvoFen also tint the product image's background white.
                holder.ProductImageView.Background.WithTint(ColorsService.White.ToColor());
            }

            if (card.Factory == CardFactory.AbarrotesTotales)
            {
                productColor = ColorsService.Maquila_Torravel.ToColor();
            }

            if (card.Factory == CardFactory.SelvoFen)
            {
                productColor = ColorsService.Maquila_SelvoFen.ToColor();
                holder.ProductImageView.Background.WithTint(ColorsService.White.ToColor());
            }

            int padding = context.DpsToPixels(10);

            if (card.IsPlasticLessCard())
            {
                // Color is a struct, so setting A on this copy leaves productColor unchanged for
                // the stroke and the icon.
                Color backgroundColor = productColor;
                // The alpha comes from GetProductColorTransparency and the cast truncates: a
                // transparency of 0.5 gives (byte)127.5 = 127.
                backgroundColor.A = (byte)(255f * card.GetProductColorTransparency());
                // Active plastic-less cards get a 3 dp stroke in the full product color; inactive
                // ones get no stroke.
                int stroke = card.IsInactivePlasticLessCard() ? 0 : context.DpsToPixels(3);
                holder.CardLayout.SetRoundDrawable(backgroundColor, (float)padding, productColor, stroke);
                holder.PlasticLessImageView.SetImageDrawable("ic_plastic_less".GetDrawable(productColor));
            }
            else
            {
                holder.CardLayout.SetRoundDrawable(productColor, padding, context);
            }

            if (card.ShowProgress)
            {
                Color transparent = productColor;
                // 255 * 85 / 100 is integer arithmetic: 21675 / 100 = 216, about 85% opacity for
                // the overlay shown during progress.
                transparent.A = 255 * 85/100;
                holder.TopLayout.SetRoundDrawable(transparent, context.DpsToPixels(10), context);
            }
            else
            {
                holder.TopLayout.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
            
            // The info icon shows only when LandingUrl is non-null; tapping it runs
            // OnLandingInfoCommand.
            holder.CardInfoIconImageView.Visibility = DroidExtensions.Selector(card.LandingUrl != null, ViewStates.Visible, ViewStates.Invisible);
        }

        private static void HandleCardStatus(CardViewHolder holder, CardDto card)
        {
            // The lock toggle and status label appear only for Lock and Unlock, and the toggle is
            // checked for Lock.
            bool showStatus = card.Status == CardStatus.Lock || card.Status == CardStatus.Unlock;

            if (!showStatus)
            {
                holder.LockedToggleButton.Visibility = ViewStates.Gone;
                holder.StatusLabel.Visibility = ViewStates.Gone;
                return;
            }

            holder.LockedToggleButton.Visibility = ViewStates.Visible;
            holder.LockedToggleButton.Checked = card.Status == CardStatus.Lock;
            holder.StatusLabel.Visibility = ViewStates.Visible;
            holder.StatusLabel.Text = card.StatusText;
        }

        /// <summary>
        /// Returns true for the statuses whose balance is shown; any other status gets the red
        /// badge in HandleCardBalance.
        /// </summary>
        private static bool HideStateView(CardDto card)
        {
            return card.Status == CardStatus.Active ||
                   card.Status == CardStatus.Lock ||
                   card.Status == CardStatus.Unlock;
        }
    }
}
