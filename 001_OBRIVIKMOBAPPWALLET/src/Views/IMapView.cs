/*
 * Describes a map of establishments centered by latitude and longitude, with a distance,
 * fuel-type, card-presence and per-liter filter flags, and a distance slider. Map moves come in a
 * plain and an awaitable form. GPS listening has separate start and stop calls, and progress has
 * show and hide calls.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IMapView : IView
    {
        string SearchInThisAreaButton { get; set; }
        bool CanSearchInThisAreaSearch { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
        double Distance { get; set; }
        IList<EstablishmentDto> Establishments { get; set; }
        bool FilterButtonVisible { get; set; }
        bool LandingButtonVisible { get; set; }
        bool IsLowOntaneChecked { get; set; }
        bool IsHighOctaneChecked { get; set; }
        bool IsDieselChecked { get; set; }
        bool IsPresentCardChecked { get; set; }
        bool IsCardNotPresentChecked { get; set; }
        bool IsPerLiterChecked { get; set; }
        bool SearchInThisAreaButtonVisibility { get; set; }
        /// <summary>
        /// Exposed as a control rather than a number, with SetDistanceLabel setting the related
        /// text.
        /// </summary>
        ISliderControl DistanceSliderControl { get; }

        void ShowFilter(IList<ProductGroupDto> productGroups);
        void SetMyLocationButtonState(bool active);
        void MoveMap(LocationDto location);
        /// <summary>
        /// Awaitable form of MoveMap for callers that need the move finished before continuing.
        /// </summary>
        Task MoveMapAsync(LocationDto location);
        void StartListenGps();
        void StopListenGps();
        void ShowProgress();
        void HideProgress();
        void SetTicketCarFilterButtonVisibility(bool isVisible);
        void ShowTicketCardFilter();
        void SetDistanceLabel(string distance);
    }
}
