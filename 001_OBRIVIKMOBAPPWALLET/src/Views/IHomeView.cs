/*
 * Describes the home screen's card list and its states: first load, cached, fresh, error, and
 * cached with error, the last also taking an error color. Single cards can be updated, shown as
 * recently added or removed. A reorder mode swaps the add button for a done button. Flags and
 * calls cover refresh, reordering, the marketplace and where-to-buy buttons, notification icons
 * and a plastic-less banner.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IHomeView : IView
    {
        bool IsRegreshing { get; set; }
        bool IsReordering { get; set; }
        string LastConnection { get; set; }
        string UserConnection { get; set; }

        bool MarketPlaceVisibility { get; set; }
        bool WhereBuyVisibility { get; set; }

        bool MarketPlaceBtnState { get; set; }
        bool WhereBuyBtnState { get; set; }

        /// <summary>
        /// Has no setter, so callers pass lists through the show calls instead of assigning them.
        /// </summary>
        IList<CardDto> CardList { get;}

        void ShowCardListFirstTime();
        void ShowCardListFromCache(List<CardDto> cardList);
        void ShowCardList(List<CardDto> cardList);
        void ShowCardListError(string errorMessage, string imageName);
        void ShowCardListFromCacheWithError(List<CardDto> cardList, string errorMessage, string imageName, string errorColor);
        void UpdateCard(CardDto card);
        void ShowRecentlyAddedCard(CardDto card);
        void RemoveCard(CardDto card);
        void HideAddButtonAndShowReorderDoneButton();
        void HideReorderDoneButtonAndShowAddButton();
        void ShowNotificationsIcon();
        void ShowNewNotificationsIcon();
        void ShowPlasticLessBanner(string message);
        void HidePlasticLessBanner();
        /// <summary>
        /// The only awaitable member, so callers can wait until the options display for the given
        /// card finishes.
        /// </summary>
        Task ShowCardOptionsAsync(CardDto card, ItemList items);
    }
}
