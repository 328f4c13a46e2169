/*
 * Drives the Android home screen that lists the user's cards, acting as the IHomeView that
 * HomeViewModel pushes state into. OnCreate builds the views and binds adapter callbacks, the
 * toolbar buttons, pull-to-refresh and drag-to-reorder to view-model commands. The Show* methods
 * switch a ViewFlipper between list, empty, error and loading panes, and the card methods edit the
 * adapter's ItemList in place. A dismissable banner slides in from above once its height is
 * measured, and ShowCardOptionsAsync awaits a choice from a bottom-sheet menu. Setters that can be
 * called from background threads marshal their UI work through RunOnUiThread.
 */
using Android.App;
using AndroidX.VectorDrawable.Graphics.Drawable;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using System.Linq;
using OBRIVIK.MOB.APP.WALLET.Views;
using Google.Android.Material.BottomSheet;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeActivity : BaseActivity<HomeViewModel>, IHomeView
    {
        /// <summary>
        /// Positions passed to viewFlipper.Show to pick the list, empty, error or loading pane.
        /// </summary>
        const int VIEW_LIST = 0;
        const int VIEW_EMPTY_LIST = 1;
        const int VIEW_ERROR = 2;
        const int VIEW_LOADING = 3;

        /// <summary>
        /// Banner alpha runs from fully transparent to fully opaque over 500 ms; BANNER_DELAY is
        /// the polling interval in milliseconds while waiting for the banner's height.
        /// </summary>
        const float BANNER_ANIM_ALPHA_MIN = 0f;
        const float BANNER_ANIM_ALPHA_MAX = 1f;
        const ushort BANNER_ANIM_DURATION = 500;
        const ushort BANNER_DELAY = 100;

        ViewFlipper viewFlipper;
        CardAdapter cardListAdapter;
        SwipeRefreshLayout swipeRefreshLayout;
        TextView lastUpdateHeader;
        TextView errorHeader;
        TextView userConnection;
        ObrivikImageView errorIconImage;
        /// <summary>
        /// Backing field for IsReordering; toggled by the view model while cards are dragged into a
        /// new order.
        /// </summary>
        bool isReordering;
        string lastUpdateCardList;
        View marketPlaceButton;
        View whereBuyButton;
        View bannerPlasticLess;
        TextView bannerPlasticLessTextView;
        /// <summary>
        /// Measured pixel height of the banner, captured once by ListenerToBannerHeight; it stays 0
        /// until the first layout with a nonzero height, and ShowPlasticLessBanner waits on that.
        /// </summary>
        int bannerPlasticLessHeight;

        /// <summary>
        /// Reads the spinner state directly but writes through SetRefreshing, so setting it also
        /// changes the list padding on the UI thread.
        /// </summary>
        public bool IsRegreshing { get => swipeRefreshLayout.Refreshing; set => SetRefreshing(value); }
        public bool IsReordering
        {
            get => isReordering;
            // Pull-to-refresh is disabled while reordering so a downward drag moves a card instead
            // of starting a reload; the adapter is told so it can change how cards are shown.
            set
            {
                isReordering = value;
                swipeRefreshLayout.Enabled = !IsReordering;
                cardListAdapter.SetReordering(isReordering);
            }
        }

        public string LastConnection
        {
            get => lastUpdateCardList;
            // The raw value is stored even when empty; a null or empty value hides the header with
            // Gone so it takes no space.
            set
            {
                lastUpdateCardList = value;
                var isVisible = !string.IsNullOrEmpty(value);
                lastUpdateHeader.Text = isVisible ? value : string.Empty;
                lastUpdateHeader.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string UserConnection
        {
            get => userConnection.Text;
            set
            {
                userConnection.Text = !string.IsNullOrEmpty(value) ? value : string.Empty;
                userConnection.Visibility = !string.IsNullOrEmpty(value) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Setters post to the UI thread because the view model may call them from background work,
        /// while the getters read the view state directly.
        /// </summary>
        public bool MarketPlaceVisibility { get => marketPlaceButton.Visibility == ViewStates.Visible; set => RunOnUiThread(() => marketPlaceButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone); }
        public bool WhereBuyVisibility { get => whereBuyButton.Visibility == ViewStates.Visible; set => RunOnUiThread(() => whereBuyButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone); }

        /// <summary>
        /// Enabling or disabling also recolours the bar item's icon and label through
        /// ToggleBarItem.
        /// </summary>
        public bool MarketPlaceBtnState { get => marketPlaceButton.Enabled; set => RunOnUiThread(() => ToggleBarItem(marketPlaceButton, Resource.Drawable.ic_market_place, value)); }
        public bool WhereBuyBtnState { get => whereBuyButton.Enabled; set => RunOnUiThread(() => ToggleBarItem(whereBuyButton, Resource.Drawable.ic_place, value)); }

        public IList<CardDto> CardList => cardListAdapter.ItemList;

        /// <summary>
        /// Order matters: the view model gets this view first, the layout must be inflated before
        /// the bottom bar and headers look up views by id, and the adapter is created before any
        /// Show* call can reach it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_home, StringsService.HomeViewTitle);
            CreateBottomBar();
            InitHeaders();
            InitArrowForAddCard();

            viewFlipper = FindViewById<ViewFlipper>(Resource.Id.mainViewFlipper);
            
            viewFlipper.InAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.fade_in);
            viewFlipper.OutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.fade_out);
            // Starts with an empty list; content arrives later through ShowCardList,
            // ShowCardListFromCache or the single-card methods.
            cardListAdapter = new CardAdapter(new List<CardDto>(), this)
            {
                OnCardTappedCommand = ViewModel.GoToCardDetailCommand,
                OnSmsBalanceCommand = ViewModel.BalanceWithSmsCommand,
                OnUpdateCommand = ViewModel.UpdateCardCommand,
                OnActivateCommand = ViewModel.ActivateCardCommand,
                OnLongPressCommand = new Command(x => ViewModel.LongPressCardCommand.Execute(x)),
                OnLockCommand = ViewModel.LockCardCommand,
                OnLandingInfoCommand = ViewModel.LandingInfoCommand
            };
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.cardListView);
            recyclerView.SetAdapter(cardListAdapter);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.OverScrollMode = OverScrollMode.Always;
            // Keeps up to 10 recycled views of view type 0 and caches 10 off-screen items, so
            // scrolling back does not rebind them.
            recyclerView.GetRecycledViewPool().SetMaxRecycledViews(0, 10);
            recyclerView.SetItemViewCacheSize(10);

            var progressBar = FindViewById<ProgressBar>(Resource.Id.progressView);
            progressBar.IndeterminateTintList = ColorsService.Complementary.ToColorStateList();

            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.pullToRefresh);
            swipeRefreshLayout.SetColorSchemeColors(new int[] { (int)ColorsService.Complementary.ToColor() });

            // The spinner is on from the start and stays on until a Show* method or the view model
            // turns it off.
            SetRefreshing(true);
            
            InitializeLeftButton(Resource.Drawable.ic_notifications, ViewModel.GoToNotificationsCommand);
            InitializeRightButton(Resource.Drawable.ic_add_outlined, ViewModel.GoToAddCardCommand);

            // Swipe, the retry button and a tap on the empty pane all run the same RefreshCommand.
            swipeRefreshLayout.Refresh += (s, e) => ViewModel.RefreshCommand.Execute();

            var retryButton = FindViewById<ObrivikButton>(Resource.Id.retryButton);
            retryButton.OnClickCommand = ViewModel.RefreshCommand;

            var emptyLayout = FindViewById(Resource.Id.emptyLayout);
            emptyLayout.Click += (sender, e) => ViewModel.RefreshCommand.Execute();

            // Moves the dragged card within ItemList: for [A,B,C] with from 0 and to 2, removing A
            // gives [B,C] and inserting at 2 gives [B,C,A]. The new order is what the reorder-done
            // button later sends to ReorderCardsCommand.
            var touchHelper = new ItemTouchHelper(new ItemTouchHelperSimpleCallback((from, to) =>
            {
                var element = cardListAdapter.ItemList[from];
                cardListAdapter.ItemList.Remove(element);
                cardListAdapter.ItemList.Insert(to, element);
            }));
            touchHelper.AttachToRecyclerView(recyclerView);
        }

        /// <summary>
        /// Runs off the UI thread so it can wait for the banner's height without blocking, then
        /// animates on the UI thread.
        /// </summary>
        public void ShowPlasticLessBanner(string message)
        {
            Task.Run(async () =>
            {
                //Force banner be ready to show, on slower devices or first call to this method, measure could be 0
                while (bannerPlasticLessHeight == 0)
                    await Task.Delay(BANNER_DELAY);

                RunOnUiThread(() => {
                    bannerPlasticLessTextView.Text = message;

                    // Fades from alpha 0 to 1 over 500 ms while sliding down by the banner's
                    // height, undoing the upward offset set in ListenerToBannerHeight. Clearing
                    // the listener stops any listener left from an earlier animation on this view.
                    bannerPlasticLess.Alpha = BANNER_ANIM_ALPHA_MIN;
                    bannerPlasticLess.Animate()
                        .SetDuration(BANNER_ANIM_DURATION)
                        .TranslationY(bannerPlasticLess.GetY() + bannerPlasticLessHeight)
                        .Alpha(BANNER_ANIM_ALPHA_MAX)
                        .SetListener(null);
                });
            });
        }

        /// <summary>
        /// Mirror of ShowPlasticLessBanner: fades out while sliding up by the measured height. It
        /// does not wait for the measurement, so before the first layout the height is 0 and only
        /// the alpha changes.
        /// </summary>
        public void HidePlasticLessBanner()
        {
            bannerPlasticLess.Alpha = BANNER_ANIM_ALPHA_MAX;
            bannerPlasticLess.Animate()
                        .SetDuration(BANNER_ANIM_DURATION)
                        .TranslationY(bannerPlasticLess.GetY() - bannerPlasticLessHeight)
                        .Alpha(BANNER_ANIM_ALPHA_MIN)
                        .SetListener(null);
        }

        /// <summary>
        /// First load with no cached data: clears any error header, keeps the spinner on and shows
        /// the loading pane.
        /// </summary>
        public void ShowCardListFirstTime()
        {
            HideErrorHeader();
            SetRefreshing(true);
            viewFlipper.Show(VIEW_LOADING);
        }

        /// <summary>
        /// Cached cards are shown while the spinner stays on, since fresh data is still being
        /// fetched; an empty cache shows the empty pane.
        /// </summary>
        public void ShowCardListFromCache(List<CardDto> cardList)
        {
            HideErrorHeader();
            cardListAdapter.Update(cardList);
            SetRefreshing(true);
            viewFlipper.Show(cardList.Any() ? VIEW_LIST : VIEW_EMPTY_LIST);
            FindViewById<LinearLayout>(Resource.Id.lastLoginLayout).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Final list after a successful load; it leaves the spinner alone and makes the last-login
        /// row visible.
        /// </summary>
        public void ShowCardList(List<CardDto> cardList)
        {
            HideErrorHeader();
            cardListAdapter.Update(cardList);
            viewFlipper.Show(cardList.Any() ? VIEW_LIST : VIEW_EMPTY_LIST);
            FindViewById<LinearLayout>(Resource.Id.lastLoginLayout).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Full-screen error with no list: stops the spinner, loads the named image and message,
        /// hides the last-login row and flips to the error pane.
        /// </summary>
        public void ShowCardListError(string errorMessage, string imageName)
        {
            HideErrorHeader();
            SetRefreshing(false);
            var image = FindViewById<ImageView>(Resource.Id.imageView);
            image.Background = imageName.GetDrawable();

            var label = FindViewById<ObrivikLabel>(Resource.Id.errorMessageLabel);
            label.Text = errorMessage;
            FindViewById<LinearLayout>(Resource.Id.lastLoginLayout).Visibility = ViewStates.Gone;
            viewFlipper.Show(VIEW_ERROR);
        }

        /// <summary>
        /// Keeps cached cards on screen with a coloured error header above them; it always shows
        /// the list pane, even for an empty list.
        /// </summary>
        public void ShowCardListFromCacheWithError(List<CardDto> cardList, string errorMessage, string imageName, string errorColor)
        {
            ShowErrorHeader(errorMessage, errorColor);
            cardListAdapter.Update(cardList);
            viewFlipper.Show(VIEW_LIST);
        }

        /// <summary>
        /// Matches by Number and replaces the card at the same index, so its position is kept; a
        /// card with no match is ignored. The list changes on the calling thread and the refresh is
        /// posted to the UI thread.
        /// </summary>
        public void UpdateCard(CardDto card)
        {
            var existingCard = cardListAdapter.ItemList.FirstOrDefault(x => x.Number == card.Number);
            if (existingCard != null)
            {
                var existingCardIndex = cardListAdapter.ItemList.IndexOf(existingCard);
                cardListAdapter.ItemList[existingCardIndex] = card;
                RunOnUiThread(() => cardListAdapter.NotifyDataSetChanged());
            }
        }

        /// <summary>
        /// New cards go to the top of the list at index 0.
        /// </summary>
        public void ShowRecentlyAddedCard(CardDto card)
        {
            cardListAdapter.ItemList.Insert(0, card);
            RunOnUiThread(() => cardListAdapter.NotifyDataSetChanged());
        }

        /// <summary>
        /// Removes the first card whose Number equals the given one. Null checks let a null card or
        /// null entries pass through; a null card compares as a null Number.
        /// </summary>
        public void RemoveCard(CardDto card)
        {
            if (cardListAdapter?.ItemList != null)
            {
                var cardToRemove = cardListAdapter.ItemList.FirstOrDefault(x => x?.Number == card?.Number);
                if (cardToRemove != null)
                {
                    var cardIndex = cardListAdapter.ItemList.IndexOf(cardToRemove);
                    cardListAdapter.ItemList.RemoveAt(cardIndex);
                    RunOnUiThread(() => cardListAdapter.NotifyDataSetChanged());
                }
            }
        }

        /// <summary>
        /// Tints the arrow drawable and turns it 120 degrees so it points toward the add button.
        /// </summary>
        void InitArrowForAddCard()
        {
            var addCardArrow = FindViewById<ImageView>(Resource.Id.arrowImageView);
            var drawable = Resource.Drawable.ic_back_2.GetDrawable(ColorsService.Complementary.ToColor());
            addCardArrow.Background = drawable;
            addCardArrow.Rotation = 120;
        }

        /// <summary>
        /// Must run before LastConnection, UserConnection or the error header methods are used,
        /// since those read the fields set here.
        /// </summary>
        void InitHeaders()
        {
            lastUpdateHeader = FindViewById<TextView>(Resource.Id.lastUpdateHeaderTextView);
            lastUpdateHeader.SetFont(Resource.Font.montserrat_regular, 13);
            lastUpdateHeader.SetTextColor(ColorsService.Base.ToColor());

            userConnection = FindViewById<TextView>(Resource.Id.userConnectionTextView);
            userConnection.SetFont(Resource.Font.montserrat_bold, 13);
            userConnection.SetTextColor(ColorsService.Base.ToColor());

            errorHeader = FindViewById<TextView>(Resource.Id.errorHeaderTextView);
            errorHeader.SetFont(Resource.Font.montserrat_regular, 13);
            errorHeader.SetTextColor(ColorsService.White.ToColor());

            errorIconImage = FindViewById<ObrivikImageView>(Resource.Id.errorIconImage);

            InitPlasticLessBanner();
        }

        /// <summary>
        /// Sets the banner's colours and icons, starts listening for its first measured height and
        /// sends a tap on the close area to the view model, not straight to HidePlasticLessBanner.
        /// </summary>
        void InitPlasticLessBanner()
        {
            bannerPlasticLess = FindViewById(Resource.Id.bannerPlasticLessLy);
            bannerPlasticLess.SetBackgroundColor(ColorsService.Secondary.ToColor());

            bannerPlasticLessTextView = FindViewById<TextView>(Resource.Id.bannerPlasticLessTextView);
            bannerPlasticLessTextView.SetFont(Resource.Font.montserrat_regular, 13);
            bannerPlasticLessTextView.SetTextColor(ColorsService.White.ToColor());

            var bannerPlasticLessInfoImageView = FindViewById<ImageView>(Resource.Id.bannerPlasticLessInfoImageView);
            bannerPlasticLessInfoImageView.SetImageDrawable("ic_info".GetDrawable().WithTint(ColorsService.White.ToColor()));

            var bannerPlasticLessCloseImageView = FindViewById<ImageView>(Resource.Id.bannerPlasticLessCloseImageView);
            bannerPlasticLessCloseImageView.SetImageDrawable("ic_close".GetDrawable().WithTint(ColorsService.White.ToColor()));

            bannerPlasticLess.ViewTreeObserver.GlobalLayout += ListenerToBannerHeight;

            var bannerPlasticLessCloseLy = FindViewById(Resource.Id.bannerPlasticLessCloseLy);
            bannerPlasticLessCloseLy.Click += (s, e) => ViewModel.HidePlasticLessBannerCommand?.Execute();
        }

        /// <summary>
        /// GlobalLayout fires on every layout pass; the handler acts once, on the first pass with a
        /// nonzero height, moving the banner up by its own height so it starts hidden above its
        /// place, and then unsubscribes.
        /// </summary>
        void ListenerToBannerHeight(object s, System.EventArgs e)
        {
            if (bannerPlasticLessHeight == 0 && bannerPlasticLess.Height > 0)
            {
                bannerPlasticLessHeight = bannerPlasticLess.Height;
                bannerPlasticLess.SetY(bannerPlasticLess.GetY() - bannerPlasticLessHeight);
                bannerPlasticLess.ViewTreeObserver.GlobalLayout -= ListenerToBannerHeight;
            }
        }

        /// <summary>
        /// Builds the bottom navigation in code: a 1 dp divider above a 49 dp row of four equal
        /// items, appended to homeLy.
        /// </summary>
        private void CreateBottomBar()
        {
            var bottomBar = new LinearLayout(this);
            bottomBar.SetLayoutParams(Extensions.MATCH_PARENT, Extensions.WRAP_CONTENT);
            bottomBar.Orientation = Orientation.Vertical;

            var separator = new View(this);
            separator.SetLayoutParams(Extensions.MATCH_PARENT, 1.DpsToPixels(this));
            separator.Background = new ColorDrawable(ColorsService.BaseLighten20.ToColor());
            bottomBar.AddView(separator);

            var content = new LinearLayout(this);
            content.SetLayoutParams(Extensions.MATCH_PARENT, 49.DpsToPixels(this));
            content.Orientation = Orientation.Horizontal;

            // The My cards item has no command, so tapping it does nothing, and it is drawn in
            // Complementary while the other items use Base.
            content.AddView(GetBarItem(StringsService.HomeViewItemMyCards, Resource.Drawable.ic_cards, ColorsService.Complementary, null));

            // Where-to-buy and deals items are kept in fields so their visibility and enabled
            // state can be changed later.
            whereBuyButton = GetBarItem(StringsService.HomeViewItemWhereToBuy, Resource.Drawable.ic_place, ColorsService.Base, ViewModel.WhereToBuyCommand);
            content.AddView(whereBuyButton);

            marketPlaceButton = GetBarItem(StringsService.HomeViewItemDeals, Resource.Drawable.ic_market_place, ColorsService.Base, ViewModel.DealsCommand);
            content.AddView(marketPlaceButton);

            content.AddView(GetBarItem(StringsService.HomeViewItemMore, Resource.Drawable.ic_more, ColorsService.Base, ViewModel.MoreCommand));
            bottomBar.AddView(content);
            FindViewById<LinearLayout>(Resource.Id.homeLy).AddView(bottomBar);
        }

        /// <summary>
        /// Width 0 with weight 1 makes every item share the row equally. The icon is added before
        /// the label, and ToggleBarItem depends on that order of children.
        /// </summary>
        private View GetBarItem(string text, int drawableId, string colorString, ICommand command)
        {
            var content = new LinearLayout(this);
            content.SetLinearLayoutParameters(0, Extensions.MATCH_PARENT, 1);
            content.Orientation = Orientation.Vertical;
            content.SetGravity(GravityFlags.Center);
            content.Click += (s, e) => command?.Execute(null);

            var image = new ImageView(this);
            image.SetLinearLayoutParameters(24.DpsToPixels(this));
            var drawable = VectorDrawableCompat.Create(Resources, drawableId, null).WithTint(colorString.ToColor());
            image.SetImageDrawable(drawable);

            var label = new TextView(this);
            label.SetLayoutParams(Extensions.WRAP_CONTENT);
            label.Text = text;
            label.SetTextColor(colorString.ToColor());
            label.SetFont(Resource.Font.montserrat_regular, 10);

            content.AddView(image);
            content.AddView(label);

            return content;
        }

        /// <summary>
        /// An empty message hides the header text, icon and layout; a background colour is applied
        /// only when one is given, otherwise the last one stays.
        /// </summary>
        void ShowErrorHeader(string errorString, string errorColor)
        {
            var errorHeaderLayout = FindViewById(Resource.Id.errorHeaderLayout);

            var hasErrorText = !string.IsNullOrEmpty(errorString);
            errorHeader.Text = hasErrorText ? errorString : string.Empty;
            errorHeader.Visibility = hasErrorText ? ViewStates.Visible: ViewStates.Gone;
            errorIconImage.Visibility = hasErrorText ? ViewStates.Visible : ViewStates.Gone;
            errorHeaderLayout.Visibility = hasErrorText ? ViewStates.Visible : ViewStates.Gone;

            if (!string.IsNullOrEmpty(errorColor))
            {
                errorHeaderLayout.Background = errorColor.ToColorDrawable();
            }
        }

        /// <summary>
        /// Hides only the text and icon; the errorHeaderLayout container keeps whatever visibility
        /// ShowErrorHeader last gave it.
        /// </summary>
        void HideErrorHeader()
        {
            errorHeader.Text = string.Empty;
            errorHeader.Visibility = ViewStates.Gone;
            errorIconImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Top padding of 64 on the list container while refreshing makes room for the spinner and
        /// goes back to 0 afterwards.
        /// </summary>
        void SetRefreshing(bool refreshing)
        {
            RunOnUiThread(() =>
            {
                var paddingTop = refreshing ? 64 : 0;
                FindViewById(Resource.Id.recyclerLy).SetPadding(0, paddingTop, 0, 0, this);
                swipeRefreshLayout.Refreshing = refreshing;
            });
        }

        /// <summary>
        /// Swaps the add button for a text button that sends the current ItemList, in its dragged
        /// order, to ReorderCardsCommand.
        /// </summary>
        public void HideAddButtonAndShowReorderDoneButton()
        {
            InitializeRightTextButton(StringsService.HomeViewReorderDoneButtonText, new Command(() => ViewModel.ReorderCardsCommand.Execute(cardListAdapter.ItemList)));
        }

        public void HideReorderDoneButtonAndShowAddButton()
        {
            InitializeRightButton(Resource.Drawable.ic_add_outlined, ViewModel.GoToAddCardCommand);
        }

        public void ShowNotificationsIcon()
        {
            InitializeLeftButton(Resource.Drawable.ic_notifications, ViewModel.GoToNotificationsCommand);
        }

        public void ShowNewNotificationsIcon()
        {
            InitializeLeftButton(Resource.Drawable.ic_notifications_new, ViewModel.GoToNotificationsCommand);
        }

        /// <summary>
        /// Assumes the view from GetBarItem: child 0 is the icon and child 1 the label. Disabled
        /// items use the lighter BaseLighten40 colour.
        /// </summary>
        private void ToggleBarItem(View item, int drawableId, bool enable)
        {
            item.Enabled = enable;
            var colorString = enable ? ColorsService.Base : ColorsService.BaseLighten40;

            ((item as ViewGroup).GetChildAt(0) as ImageView).SetImageDrawable(VectorDrawableCompat.Create(Resources, drawableId, null).WithTint(colorString.ToColor()));
            ((item as ViewGroup).GetChildAt(1) as TextView).SetTextColor(colorString.ToColor());
        }

        /// <summary>
        /// Shows a bottom sheet of card options and waits for it to close. IsNavigating stays true
        /// while the sheet is open. Picking an option completes the task with that option; closing
        /// it any other way completes it with null, so no command runs.
        /// </summary>
        public async Task ShowCardOptionsAsync(CardDto card, ItemList items)
        {
            ServiceLocator.Get<INavigationService>().IsNavigating = true;
            var tcs = new TaskCompletionSource<ItemList>();

            // The white rounded content holds the grab bar, the card header and then a separator
            // and label for each sub-item.
            var content = GenerateContentCardOptionsPopUp(this);
            content.AddView(GenerateNailCardOptionsPopUp());
            content.AddView(GenerateHeaderCardOptionsPopUp(items?.Text ?? string.Empty, card));

            var layout = GenerateMainLayoutCardOptionsPopUp(this, content);

            var bottomSheetDialog = new BottomSheetDialog(this, Resource.Style.BottomSheetDialog);
            // The content is wrapped in two transparent, bottom-aligned layouts before it becomes
            // the sheet's view.
            bottomSheetDialog.SetContentView(GenerateMainLayoutCardOptionsPopUp(this, layout));

            // TrySetResult(null) has no effect when an option already set the result, because an
            // option's click sets it before dismissing.
            bottomSheetDialog.DismissEvent += (s, e) => tcs.TrySetResult(null);

            // Options are added after the content is attached to the dialog but before Show, so
            // they appear when the sheet opens.
            items?.SubList?.ToList().ForEach(x =>
            {
                content.AddView(GenerateSeparatorOptionsPopup());
                content.AddView(GenerateOptionCardOptionsPopup(x, bottomSheetDialog, tcs));
            });

            bottomSheetDialog.Show();

            // ConfigureAwait(true) resumes on the captured context, so IsNavigating is reset and
            // the chosen command runs there, with the card as parameter.
            var result = await tcs.Task.ConfigureAwait(true);

            ServiceLocator.Get<INavigationService>().IsNavigating = false;
            result?.Command.Execute(card);
        }

        View GenerateSeparatorOptionsPopup()
        {
            var view = new View(this);
            view.SetBackgroundColor(Color.Gray);
            var layout = new LinearLayout.LayoutParams(Extensions.MATCH_PARENT, 1);
            layout.SetMargins(16.DpsToPixels(this), 0, 16.DpsToPixels(this), 0);
            view.LayoutParameters = layout;
            return view;
        }

        /// <summary>
        /// Each option is a 65 dp centred label; a tap records the option in tcs and then dismisses
        /// the sheet.
        /// </summary>
        View GenerateOptionCardOptionsPopup(ItemList item, IDialogInterface bottomSheetDialog, TaskCompletionSource<ItemList> tcs)
        {
            var optionLabel = new ObrivikLabel(this);
            optionLabel.SetLayoutParams(Extensions.MATCH_PARENT, 65.DpsToPixels());
            optionLabel.SetFont(Resource.Font.montserrat_medium, 14);
            optionLabel.SetTextColor(ColorsService.Black.ToColor());
            optionLabel.TextAlignment = TextAlignment.Center;
            optionLabel.Gravity = GravityFlags.Center;
            optionLabel.Text = item.Text;
            optionLabel.Click += (s, e) =>
            {
                tcs.SetResult(item);
                bottomSheetDialog.Dismiss();
            };
            return optionLabel;
        }

        /// <summary>
        /// Draws a 55 by 5 dp rounded black bar centred in a 30 dp strip at the top of the sheet.
        /// </summary>
        View GenerateNailCardOptionsPopUp()
        {
            var nail = new LinearLayout(this);
            nail.SetGravity(GravityFlags.Center);
            nail.SetLayoutParams(Extensions.MATCH_PARENT, 30.DpsToPixels(this));

            var nailItem = new LinearLayout(this);
            nailItem.SetLayoutParams(55.DpsToPixels(this), 5.DpsToPixels(this));
            nailItem.SetRoundDrawable(Color.Black, 5, this);
            nail.AddView(nailItem);

            return nail;
        }

        /// <summary>
        /// Header row: a 50 by 35 dp badge in the card's product colour holding the product image,
        /// a 16 dp gap, then the title in Secondary colour.
        /// </summary>
        View GenerateHeaderCardOptionsPopUp(string title, CardDto card)
        {
            var iconLayout = new RelativeLayout(this);
            iconLayout.SetLayoutParams(50.DpsToPixels(this), 35.DpsToPixels(this));
            iconLayout.SetRoundDrawable(card.GetProductColorString().ToColor(), 8, this);
            iconLayout.SetPadding(6, 6, this);

            var iconImage = new ImageView(this);
            iconImage.SetRelativeLayoutParameters(Extensions.MATCH_PARENT, LayoutRules.CenterInParent);
            iconImage.SetImageDrawable(card.GetProductImageName().GetDrawable());

            iconLayout.AddView(iconImage);

            var optionLabel = new ObrivikLabel(this);
            optionLabel.SetFont(Resource.Font.montserrat_medium, 14);
            optionLabel.SetTextColor(ColorsService.Secondary.ToColor());
            optionLabel.TextAlignment = TextAlignment.Center;
            var layoutParams = new LinearLayout.LayoutParams(Extensions.WRAP_CONTENT, Extensions.WRAP_CONTENT);
            layoutParams.SetMargins(0, 16.DpsToPixels(this), 0, 16.DpsToPixels(this));
            optionLabel.LayoutParameters = layoutParams;
            optionLabel.Text = title;

            var headerLayout = new LinearLayout(this);
            headerLayout.SetGravity(GravityFlags.Center);
            var layoutParamsHeader = new LinearLayout.LayoutParams(Extensions.MATCH_PARENT, Extensions.WRAP_CONTENT);
            layoutParamsHeader.SetMargins(0, 4.DpsToPixels(this), 0, 8.DpsToPixels(this));
            headerLayout.LayoutParameters = layoutParamsHeader;
            headerLayout.AddView(iconLayout);
            headerLayout.AddSeparator(16.DpsToPixels(this));
            headerLayout.AddView(optionLabel);

            return headerLayout;
        }

        /// <summary>
        /// Rounded corners come from the outline provider with ClipToOutline, and the 20 dp
        /// elevation gives the sheet its shadow.
        /// </summary>
        LinearLayout GenerateContentCardOptionsPopUp(Context context)
        {
            var content = new LinearLayout(context);
            content.SetLinearLayoutParameters(Extensions.MATCH_PARENT, Extensions.WRAP_CONTENT);
            content.Orientation = Orientation.Vertical;
            content.Background = ColorsService.White.ToColorDrawable();
            content.OutlineProvider = new InternalBrowserOutlineProvider() { CornerRadiusInDps = 10 };
            content.ClipToOutline = true;
            content.Elevation = 20.DpsToPixels(context);
            content.SetPadding(0, 0, 0, 4, this);

            return content;
        }

        /// <summary>
        /// Clipping to padding is turned off so children may draw into the padding, for example the
        /// elevated content's shadow.
        /// </summary>
        LinearLayout GenerateMainLayoutCardOptionsPopUp(Context context, View content)
        {
            var layout = new LinearLayout(context);
            layout.SetLinearLayoutParameters(Extensions.MATCH_PARENT, Extensions.WRAP_CONTENT);
            layout.Background = new ColorDrawable(Color.Transparent);
            layout.SetGravity(GravityFlags.Bottom);
            layout.SetForegroundGravity(GravityFlags.Bottom);
            layout.SetClipToPadding(false);
            layout.SetPadding(8, 0, this);
            layout.AddView(content);

            return layout;
        }
    }
}
