/*
 * Shows establishments on a map and lets the user filter and browse them, with MapViewModel
 * driving everything through IMapView. OnCreate wires the buttons to view-model commands and asks
 * for the map asynchronously. Until OnMapReady stores it, map is null and the map members fall
 * back to defaults or do nothing. Setting Establishments redraws the pins and drops any selection;
 * a pin tap records selectedMarker and selectedEstablishment together, and HideEstablishments
 * always clears both. The list and the ticket-car filter panel never show at once, and
 * StartListenGps and StopListenGps pair up around a single listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Android.App;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Where to buy: the map with a pin per establishment, the chips of the selected product
    /// groups, the ticket-car filter panel and a list of establishments (all of them, or the one of
    /// the tapped pin). Tapping a listed establishment opens directions in the maps app.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MapActivity : BaseActivity<MapViewModel>, IMapView, IOnMapControlReadyCallback
    {
        #region Constants

        /// <summary>
        /// Street level: about three kilometres from the centre to a corner on a phone screen.
        /// </summary>
        const float ZOOM = 14f;
        /// <summary>
        /// Lower bound for zooming out, applied once the map is ready.
        /// </summary>
        const float MIN_ZOOM = 4f;

        /// <summary>
        /// Approximate metres in one degree of latitude, used to turn a radius in metres into
        /// degree spans.
        /// </summary>
        const double METERS_PER_DEGREE = 111320d;

        /// <summary>
        /// Retry interval while waiting to run the map-ready command.
        /// </summary>
        const long NAVIGATION_POLL_MILLISECONDS = 100;
        #endregion

        #region Fields

        /// <summary>
        /// The map view widget, which needs the activity's lifecycle forwarded to it; the map
        /// itself stays null until OnMapReady.
        /// </summary>
        GoogleMapViewControl mapView;
        IMapControl map;

        LinearLayout filterLayout;
        ObrivikButton filterButton;
        ImageView landingButton;
        ImageView ticketCarFilterButton;
        ObrivikButton searchInThisAreaButton;
        ProgressBar progressView;
        ObrivikButton establishmentListButton;
        ImageView myLocationButton;
        ListView establishmentListView;
        /// <summary>
        /// The adapter's ItemList is the list currently shown: either all establishments or the
        /// single tapped one.
        /// </summary>
        ListAdapter<EstablishmentDto> establishmentAdapter;

        View ticketCarFilterLayout;
        CheckBox lowOctaneCheckBox;
        CheckBox highOctaneCheckBox;
        CheckBox dieselCheckBox;
        CheckBox presentCardCheckBox;
        CheckBox cardNotPresentCheckBox;
        CheckBox perLiterCheckBox;
        TextView distanceLabel;
        SliderControl distanceSlider;

        /// <summary>
        /// Never null: the setter replaces null with an empty list.
        /// </summary>
        IList<EstablishmentDto> establishments = new List<EstablishmentDto>();
        /// <summary>
        /// Set together on a pin tap and cleared together by HideEstablishments or a new
        /// Establishments list, so the marker is non-null only when the establishment is.
        /// </summary>
        IMarker selectedMarker;
        EstablishmentDto selectedEstablishment;
        /// <summary>
        /// Non-null only between StartListenGps and StopListenGps, which is how both tell whether a
        /// listener is registered.
        /// </summary>
        GpsStatusListener gpsListener;
        #endregion

        #region Properties

        public string SearchInThisAreaButton { get => searchInThisAreaButton.Text; set => searchInThisAreaButton.Text = value; }

        /// <summary>
        /// Enabled and visible are separate states, so the button can show while disabled.
        /// </summary>
        public bool CanSearchInThisAreaSearch { get => searchInThisAreaButton.Enabled; set => searchInThisAreaButton.Enabled = value; }

        public bool SearchInThisAreaButtonVisibility
        {
            get => searchInThisAreaButton.Visibility == ViewStates.Visible;
            set => RunOnUiThread(() => searchInThisAreaButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone);
        }

        /// <summary>
        /// The centre of the visible map; setting it moves the map there.
        /// </summary>
        public double Latitude
        {
            get => map?.VisibleRegionLatLngBoundsCenterLatitude ?? MapViewModel.DEFAULT_LATITUDE;
            // Moves at street zoom while keeping the current longitude, so the zoom resets to
            // ZOOM; setting both coordinates moves the camera twice.
            set => MoveMap(new LocationDto(value, Longitude));
        }

        public double Longitude
        {
            get => map?.VisibleRegionLatLngBoundsCenterLongitude ?? MapViewModel.DEFAULT_LONGITUDE;
            set => MoveMap(new LocationDto(Latitude, value));
        }

        /// <summary>
        /// Metres from the centre of the visible map to its far left corner, so a search of this
        /// radius covers the whole screen. Setting it fits the map around a circle of that radius.
        /// </summary>
        public double Distance
        {
            get
            {
                if (map == null)
                {
                    return 0;
                }

                var results = new float[1];
                // Android's DistanceBetween writes the distance in metres into results[0].
                Location.DistanceBetween(Latitude, Longitude, map.VisibleRegionFarLeftLatitude, map.VisibleRegionFarLeftLongitude, results);
                return results[0];
            }
            set
            {
                // Example: 1113.2 m gives a latitude span of 0.01°; at latitude 60° the cosine is
                // 0.5, so the longitude span is 0.02°, since degrees of longitude shrink away from
                // the equator. The box extends the radius each way from the centre.
                double latitudeSpan = value / METERS_PER_DEGREE;
                double longitudeSpan = value / (METERS_PER_DEGREE * Math.Cos(Latitude * Math.PI / 180));
                // Does nothing before the map is ready.
                map?.AnimateCamera(new List<LocationDto>
                {
                    new LocationDto(Latitude - latitudeSpan, Longitude - longitudeSpan),
                    new LocationDto(Latitude + latitudeSpan, Longitude + longitudeSpan)
                }, 0);
            }
        }

        /// <summary>
        /// Replaces the pins and the list; establishments without valid coordinates get no pin.
        /// </summary>
        public IList<EstablishmentDto> Establishments
        {
            get => establishments;
            set
            {
                // The old selection is dropped before the pins are cleared, since the selected
                // marker disappears with them.
                establishments = value ?? new List<EstablishmentDto>();
                selectedMarker = null;
                selectedEstablishment = null;
                map?.Clear();

                // Each pin is added with its establishment; OnMarkerClick later finds the
                // establishment by the identifier held in the tapped marker's Tag.
                establishments.Where(x => x.HasValidLocation()).ToList().ForEach(x =>
                    map.AddMarker(x.GetLatitude(), x.GetLongitude(), x.GetMarkerIcon(false), this, x));

                // The list button shows only when there is something to list. The list itself
                // starts hidden, and with the selection already cleared no pin icon is restored.
                establishmentListButton.Visibility = establishments.Any() ? ViewStates.Visible : ViewStates.Gone;
                HideEstablishments();
            }
        }

        /// <summary>
        /// These setters marshal to the UI thread because the view model may set them from
        /// background work.
        /// </summary>
        public bool FilterButtonVisible
        {
            get => filterButton.Visibility == ViewStates.Visible;
            set => RunOnUiThread(() => filterButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone);
        }

        public bool LandingButtonVisible
        {
            get => landingButton.Visibility == ViewStates.Visible;
            set => RunOnUiThread(() => landingButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone);
        }

        /// <summary>
        /// Marshalled like the visibility setters; the getters read the boxes directly.
        /// </summary>
        public bool IsLowOntaneChecked { get => lowOctaneCheckBox.Checked; set => RunOnUiThread(() => lowOctaneCheckBox.Checked = value); }

        public bool IsHighOctaneChecked { get => highOctaneCheckBox.Checked; set => RunOnUiThread(() => highOctaneCheckBox.Checked = value); }

        public bool IsDieselChecked { get => dieselCheckBox.Checked; set => RunOnUiThread(() => dieselCheckBox.Checked = value); }

        public bool IsPresentCardChecked { get => presentCardCheckBox.Checked; set => RunOnUiThread(() => presentCardCheckBox.Checked = value); }

        public bool IsCardNotPresentChecked { get => cardNotPresentCheckBox.Checked; set => RunOnUiThread(() => cardNotPresentCheckBox.Checked = value); }

        public bool IsPerLiterChecked { get => perLiterCheckBox.Checked; set => RunOnUiThread(() => perLiterCheckBox.Checked = value); }

        /// <summary>
        /// Exposes the slider so the view model can read and drive the distance itself.
        /// </summary>
        public ISliderControl DistanceSliderControl => distanceSlider;
        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached before the setup below, which reads commands from the view
            // model.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_map, StringsService.MapViewTitle, Resource.Drawable.ic_back);

            mapView = FindViewById<GoogleMapViewControl>(Resource.Id.mapView);
            // Forwards creation to the map view, as the other lifecycle overrides do; GetMap
            // answers later through OnMapReady.
            mapView.OnCreate(savedInstanceState);
            mapView.GetMap(this);

            filterLayout = FindViewById<LinearLayout>(Resource.Id.filterLayout);

            filterButton = FindViewById<ObrivikButton>(Resource.Id.filterButton);
            filterButton.OnClickCommand = ViewModel.ShowFilterCommand;

            landingButton = FindViewById<ImageView>(Resource.Id.landingButton);
            landingButton.SetImageDrawable(Resource.Drawable.ic_info_outlined.GetDrawable(ColorsService.Complementary.ToColor()));
            landingButton.Click += (s, e) => ViewModel.LandingCardCommand.Execute(null);

            ticketCarFilterButton = FindViewById<ImageView>(Resource.Id.ticketCarFilterButton);
            ticketCarFilterButton.SetImageDrawable(Resource.Drawable.ic_settings.GetDrawable(ColorsService.Complementary.ToColor()));
            ticketCarFilterButton.Click += (s, e) => ViewModel.TickerCardFilterCommand.Execute(null);

            searchInThisAreaButton = FindViewById<ObrivikButton>(Resource.Id.searchInThisAreaButton);
            searchInThisAreaButton.OnClickCommand = ViewModel.SearchInThisAreaCommand;

            progressView = FindViewById<ProgressBar>(Resource.Id.progressView);
            progressView.IndeterminateTintList = ColorsService.Complementary.ToColorStateList();

            establishmentListButton = FindViewById<ObrivikButton>(Resource.Id.establishmentListButton);
            // This toggle needs no view-model command; it only switches local views.
            establishmentListButton.OnClickCommand = new Command(ToggleEstablishmentList);

            myLocationButton = FindViewById<ImageView>(Resource.Id.myLocationButton);
            myLocationButton.Click += (s, e) => ViewModel.GetCurrentLocationCommand.Execute(null);
            // Before the map is ready this only tints the icon as inactive.
            SetMyLocationButtonState(false);

            establishmentListView = FindViewById<ListView>(Resource.Id.establishmentListView);
            // Rows are built by CreateEstablishmentView, and row taps look up the adapter's
            // current items.
            establishmentListView.Adapter = establishmentAdapter = new ListAdapter<EstablishmentDto>(CreateEstablishmentView);

            // Finds the filter panel's views here, so OnBackPressed and ShowEstablishments can
            // rely on ticketCarFilterLayout.
            InitTicketCarFilter();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The map resumes after the activity and pauses and is destroyed before it, so the map
            // view follows the activity's state.
            mapView.OnResume();
        }

        protected override void OnPause()
        {
            mapView.OnPause();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            mapView.OnDestroy();
            base.OnDestroy();
        }

        /// <summary>
        /// Back closes the filter panel or the establishment list first; otherwise it runs the view
        /// model's back command.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ticketCarFilterLayout.Visibility == ViewStates.Visible)
            {
                ticketCarFilterLayout.Visibility = ViewStates.Gone;
            }
            else if (establishmentListView.Visibility == ViewStates.Visible)
            {
                HideEstablishments();
            }
            else
            {
                base.OnBackPressed();
            }
        }
        #endregion

        #region Map

        public void OnMapReady(IMapControl mapControl)
        {
            map = mapControl;
            // The screen has its own location button, and directions open through the
            // establishment list.
            map.UiSettingsMapToolbarEnabled = false;
            map.UiSettingsMyLocationButtonEnabled = false;
            map.SetMinZoomPreference(MIN_ZOOM);

            // Every camera move goes to the view model; a tap on empty map closes the list and
            // shrinks the selected pin.
            map.CameraChange += (s, e) => ViewModel.OnCameraChangedCommand.Execute(null);
            map.MarkerClick += OnMarkerClick;
            map.MapClick += (s, e) => HideEstablishments();

            // Only from here on can the map members act, so the ready command runs now rather than
            // in OnCreate.
            ExecuteOnceNavigated(ViewModel.OnMapReadyCommand);
        }

        /// <summary>
        /// The map can be ready while the navigation that opened this screen is still settling,
        /// and commands are refused while navigating, so the command waits for it.
        /// </summary>
        void ExecuteOnceNavigated(ICommand command)
        {
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
            else
            {
                // Posted on the map view, so every retry runs on the UI thread; it repeats every
                // NAVIGATION_POLL_MILLISECONDS until CanExecute returns true.
                mapView.PostDelayed(() => ExecuteOnceNavigated(command), NAVIGATION_POLL_MILLISECONDS);
            }
        }

        public void MoveMap(LocationDto location)
        {
            if (location != null)
            {
                // A null location, or no map yet, leaves the camera where it is.
                map?.MoveCamera(location.LatitudeAsDouble, location.LongitudeAsDouble, ZOOM);
            }
        }

        /// <summary>
        /// Completes when the camera has reached the location.
        /// </summary>
        public Task MoveMapAsync(LocationDto location)
        {
            if (map == null || location == null)
            {
                // Completes at once when nothing can move, so awaiting callers never wait on a map
                // that is not there.
                return Task.CompletedTask;
            }

            var tcs = new TaskCompletionSource<bool>();
            // TrySetResult keeps a repeated callback from throwing on an already completed task.
            map.AnimateCamera(location.LatitudeAsDouble, location.LongitudeAsDouble, ZOOM, () => tcs.TrySetResult(true));
            return tcs.Task;
        }

        public void SetMyLocationButtonState(bool active)
        {
            if (map != null)
            {
                // The map's own location layer follows the button only once the map exists; the
                // icon is tinted either way, complementary when active and base otherwise.
                map.MyLocationEnabled = active;
            }

            var color = active ? ColorsService.Complementary : ColorsService.Base;
            myLocationButton.SetImageDrawable(Resource.Drawable.ic_place.GetDrawable(color.ToColor()));
        }

        /// <summary>
        /// The GPS provider being turned on or off in the settings is reported to the view model.
        /// </summary>
        public void StartListenGps()
        {
            if (gpsListener != null)
            {
                // Calling it again while listening keeps the one registered listener.
                return;
            }

            gpsListener = new GpsStatusListener(() => ViewModel.OnGpsStatusChangedCommand.Execute(null));
            var locationManager = (LocationManager)GetSystemService(LocationService);
            // Zero minimum time and distance; the listener forwards only provider changes.
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, gpsListener);
        }

        public void StopListenGps()
        {
            if (gpsListener == null)
            {
                return;
            }

            var locationManager = (LocationManager)GetSystemService(LocationService);
            locationManager.RemoveUpdates(gpsListener);
            // Cleared so that a later StartListenGps registers again.
            gpsListener = null;
        }

        public void ShowProgress()
        {
            // Marshalled to the UI thread, like the other members the view model may call from
            // background work.
            RunOnUiThread(() => progressView.Visibility = ViewStates.Visible);
        }

        public void HideProgress()
        {
            RunOnUiThread(() => progressView.Visibility = ViewStates.Gone);
        }

        /// <summary>
        /// A tapped pin is enlarged and its establishment is shown in the list; establishments that
        /// share an address already come with pins set slightly apart.
        /// </summary>
        void OnMarkerClick(object sender, MarkerClickEventArgs e)
        {
            // The click is consumed here, so the map's own pin-tap handling does not run.
            e.Handled = true;

            // An untagged pin gives identifier 0; a pin whose identifier is not in the current
            // list is ignored.
            var identifier = e.Marker.Tag == null ? 0 : (long)e.Marker.Tag;
            var establishment = establishments.FirstOrDefault(x => x.Identifier == identifier);
            if (establishment == null)
            {
                return;
            }

            // Called first so that a previously selected pin shrinks back before the new one is
            // recorded.
            HideEstablishments();
            selectedMarker = e.Marker;
            selectedEstablishment = establishment;
            selectedMarker.SetIcon(establishment.GetMarkerIcon(true), this);

            // The list shows only this establishment; the list button shows them all again.
            ShowEstablishments(new List<EstablishmentDto> { establishment });
        }
        #endregion

        #region Establishments

        void ToggleEstablishmentList()
        {
            if (establishmentListView.Visibility == ViewStates.Visible)
            {
                HideEstablishments();
            }
            else
            {
                ShowEstablishments(establishments);
            }
        }

        void ShowEstablishments(IEnumerable<EstablishmentDto> list)
        {
            // Closing the filter panel keeps the list and the panel from overlapping.
            ticketCarFilterLayout.Visibility = ViewStates.Gone;
            establishmentAdapter.Update(list);
            establishmentListView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Also shrinks the selected pin back.
        /// </summary>
        void HideEstablishments()
        {
            // selectedEstablishment is set whenever selectedMarker is, so the small icon can
            // always be looked up here.
            selectedMarker?.SetIcon(selectedEstablishment.GetMarkerIcon(false), this);
            selectedMarker = null;
            selectedEstablishment = null;
            establishmentListView.Visibility = ViewStates.Gone;
        }

        View CreateEstablishmentView(int index, EstablishmentDto establishment, View contentView)
        {
            if (contentView == null)
            {
                // A new row gets a view holder and its single tap handler; recycled rows reuse
                // both.
                contentView = LayoutInflater.From(this).Inflate(Resource.Layout.item_establishment, null);
                var viewHolder = new EstablishmentItemViewHolder(contentView);
                contentView.Tag = viewHolder;
                // The row holds the identifier of the establishment it shows, so a recycled row
                // opens the directions of its current establishment.
                viewHolder.MainLayout.Click += (s, e) => ViewModel.GoToEstablishmentCommand.Execute(
                    establishmentAdapter.ItemList.FirstOrDefault(x => x.Identifier == viewHolder.Identifier));
            }

            var holder = (EstablishmentItemViewHolder)contentView.Tag;
            // Updated on every bind, since the tap handler reads it only at tap time.
            holder.Identifier = establishment.Identifier;

            holder.NameLabel.Text = establishment.Name;
            holder.NameLabel.SetFont(Resource.Font.montserrat_bold, 14);
            holder.NameLabel.SetTextColor(ColorsService.Black.ToColor());

            holder.CategoryLabel.Text = establishment.GetCategoryAndDistance();
            holder.CategoryLabel.SetFont(Resource.Font.montserrat_regular, 12);
            holder.CategoryLabel.SetTextColor(ColorsService.Base.ToColor());

            // The address is trimmed of surrounding whitespace.
            holder.AddressLabel.Text = establishment.GetAddress().Trim();
            holder.AddressLabel.SetFont(Resource.Font.montserrat_light, 12);
            holder.AddressLabel.SetTextColor(ColorsService.Base.ToColor());

            return contentView;
        }
        #endregion

        #region Filters

        /// <summary>
        /// The chips of the selected product groups; each chip's close button removes its group.
        /// </summary>
        public void ShowFilter(IList<ProductGroupDto> productGroups)
        {
            // The chips are rebuilt from scratch on each call.
            filterLayout.RemoveAllViews();

            productGroups.ToList().ForEach(productGroup =>
            {
                // Inflated against filterLayout for its layout parameters, but added by hand
                // below.
                var view = LayoutInflater.From(this).Inflate(Resource.Layout.item_product_group, filterLayout, false);
                var holder = new ProductGroupViewHolder(view);

                holder.NameLabel.Text = productGroup.GetName();
                holder.NameLabel.SetFont(Resource.Font.montserrat_regular, 12);
                holder.NameLabel.SetTextColor(ColorsService.Base.ToColor());
                holder.ProductImageView.SetImageDrawable(productGroup.GetImageName().GetDrawable());
                holder.CloseLayout.Background = Resource.Drawable.ic_close.GetDrawable(ColorsService.Base.ToColor());
                // Each handler captures its own product group, so a chip removes exactly the group
                // it shows.
                holder.CloseLayout.Click += (s, e) => ViewModel.RemoveProductGroupCommand.Execute(productGroup);
                holder.SeparatorView.Visibility = ViewStates.Gone;

                filterLayout.AddView(view);
            });

            // An empty list hides the whole chip row.
            filterLayout.Visibility = productGroups.Any() ? ViewStates.Visible : ViewStates.Gone;
        }

        public void SetTicketCarFilterButtonVisibility(bool isVisible)
        {
            RunOnUiThread(() =>
            {
                ticketCarFilterButton.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
                // Hiding the button also closes the panel, so the panel never stays open without
                // its button.
                if (!isVisible)
                {
                    ticketCarFilterLayout.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Fleet cards name their payment methods differently.
        /// </summary>
        public void ShowTicketCardFilter()
        {
            // The labels are set each time the panel opens, because the view model's fleet flag
            // picks which strings apply.
            presentCardCheckBox.Text = ViewModel.IsFleetVeltalix ? StringsService.MapViewFleetFilterMethod1 : StringsService.MapViewTicketCarFilterTechnology1;
            cardNotPresentCheckBox.Text = ViewModel.IsFleetVeltalix ? StringsService.MapViewFleetFilterMethod2 : StringsService.MapViewTicketCarFilterTechnology2;
            perLiterCheckBox.Text = ViewModel.IsFleetVeltalix ? StringsService.MapViewFleetFilterMethod3 : StringsService.MapViewTicketCarFilterTechnology3;

            // Closes the list and shrinks any selected pin, so only the panel is shown.
            HideEstablishments();
            ticketCarFilterLayout.Visibility = ViewStates.Visible;
        }

        public void SetDistanceLabel(string distance)
        {
            // Written directly, so it must be called on the UI thread.
            distanceLabel.Text = distance;
        }

        /// <summary>
        /// The panel's button closes it and searches again with the chosen fuels, payment methods
        /// and distance.
        /// </summary>
        void InitTicketCarFilter()
        {
            ticketCarFilterLayout = FindViewById(Resource.Id.ticketCarFilterLayout);

            FindViewById<TextView>(Resource.Id.ticketCarFilterTitleLabel).Text = StringsService.MapViewTicketCarFilterTitle;
            FindViewById<TextView>(Resource.Id.fuelTypeLabel).Text = StringsService.MapViewTicketCarFilterFuelType;
            FindViewById<TextView>(Resource.Id.technologyLabel).Text = StringsService.MapViewTicketCarFilterTechnology;
            FindViewById<TextView>(Resource.Id.distanceTitleLabel).Text = StringsService.MapViewTicketCarFilterDistance;

            lowOctaneCheckBox = FindViewById<CheckBox>(Resource.Id.lowOctaneCheckBox);
            // The fuel labels are fixed here; the three payment-method boxes get their text in
            // ShowTicketCardFilter.
            lowOctaneCheckBox.Text = StringsService.MapViewTicketCarFilterLowOctane;
            highOctaneCheckBox = FindViewById<CheckBox>(Resource.Id.highOctaneCheckBox);
            highOctaneCheckBox.Text = StringsService.MapViewTicketCarFilterHighOctane;
            dieselCheckBox = FindViewById<CheckBox>(Resource.Id.dieselCheckBox);
            dieselCheckBox.Text = StringsService.MapViewTicketCarFilterDiesel;
            presentCardCheckBox = FindViewById<CheckBox>(Resource.Id.presentCardCheckBox);
            cardNotPresentCheckBox = FindViewById<CheckBox>(Resource.Id.cardNotPresentCheckBox);
            perLiterCheckBox = FindViewById<CheckBox>(Resource.Id.perLiterCheckBox);

            distanceLabel = FindViewById<TextView>(Resource.Id.distanceLabel);
            distanceSlider = FindViewById<SliderControl>(Resource.Id.distanceSlider);

            var applyFilterButton = FindViewById<ObrivikButton>(Resource.Id.applyFilterButton);
            applyFilterButton.OnClickCommand = new Command(() =>
            {
                // The panel closes first, then the same command as the search-in-this-area button
                // runs.
                ticketCarFilterLayout.Visibility = ViewStates.Gone;
                ViewModel.SearchInThisAreaCommand.Execute(null);
            });
        }
        #endregion

        #region Classes

        /// <summary>
        /// Reports the provider being enabled or disabled; the fixes themselves are not used.
        /// </summary>
        class GpsStatusListener : Java.Lang.Object, ILocationListener
        {
            /// <summary>
            /// Derived from Java.Lang.Object so Android can hold it as an ILocationListener. This
            /// callback runs for both enable and disable, with nothing saying which.
            /// </summary>
            readonly Action statusChanged;

            public GpsStatusListener(Action statusChanged)
            {
                this.statusChanged = statusChanged;
            }

            public void OnLocationChanged(Location location)
            {
            }

            public void OnProviderDisabled(string provider) => statusChanged();

            public void OnProviderEnabled(string provider) => statusChanged();

            /// <summary>
            /// Availability changes are not forwarded.
            /// </summary>
            public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
            {
            }
        }
        #endregion
    }
}
