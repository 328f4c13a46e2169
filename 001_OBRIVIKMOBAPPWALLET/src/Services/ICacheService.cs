/*
 * Contract for caching product groups, cards, card transactions and cancellation folios, with
 * per-card entries keyed by card number and values wrapped in Cache<T>. Card lists and single
 * cards have async accessors, and a single card also has a synchronous GetCard.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface ICacheService
    {
        Cache<IList<ProductGroupDto>> CachedProductGroups { get; set; }
        Cache<IList<ProductGroupDto>> CachedMapProductGroups { get; set; }

        Cache<CardDto> GetCard(string cardNumber);
        void RemoveCard(string cardNumber);

        void SetCardTransactions(string cardNumber, List<TransactionDto> transactions);
        Cache<List<TransactionDto>> GetCardTransactions(string cardNumber);

        Task<Cache<List<CardDto>>> GetCachedCardsAsync();
        Task SetCachedCardsAsync(List<CardDto> cards);
        Task SetCachedCardsAsync(List<CardDto> cards, System.DateTime date);
        Task SetCardAsync(Cache<CardDto> card);
        Task<Cache<CardDto>> GetCardAsync(string cardNumber);
        /// <summary>
        /// Folios are kept per card number; SaveCancellationFolios and GetCancellationFolios handle
        /// the whole map at once.
        /// </summary>
        void SetCancellationFolio(string cardNumber, string folio);
        string GetCancellationFolio(string cardNumber);
        void SaveCancellationFolios(Dictionary<string,string> dictionary);
        Dictionary<string, string> GetCancellationFolios();
    }
}
