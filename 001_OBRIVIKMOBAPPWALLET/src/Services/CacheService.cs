/*
 * Stores wallet data through the preferences service: the card list, one entry per card keyed by
 * card number, each card's transactions, product groups and a table of cancellation folios. The
 * card list getter combines two layers, taking order and timestamp from the stored list but
 * swapping in each card's own entry when one exists, so a single refreshed card shows up without
 * rewriting the whole list. The async methods run the same reads and writes on a thread-pool task
 * and hand back the result or the exception through a TaskCompletionSource.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class CacheService : ICacheService
    {
        #region Constants

        /// <summary>
        /// Appended to a card number to form that card's transaction key, so "1234" is stored under
        /// "1234transactionList", apart from the card's own entry under "1234".
        /// </summary>
        private const string TRANSACTION_LIST_SUFIJO = "transactionList";

        /// <summary>
        /// Used as a whole key rather than a suffix: all folios live in one dictionary stored under
        /// this key.
        /// </summary>
        private const string CANCELLATION_FOLIO_SUFIJO = "cancellationFolio";

        #endregion

        #region Dependency Injections

        /// <summary>
        /// Resolved from the ServiceLocator on every access instead of being held in a field.
        /// </summary>
        private static IPreferencesService Preferences => ServiceLocator.Get<IPreferencesService>();

        #endregion

        #region Memory

        /// <summary>
        /// Gets or sets the cached cards.
        /// </summary>
        /// <value>The cached cards.</value>
        public Cache<List<CardDto>> CachedCards
        {
            get
            {
                // Returns null, not an empty cache, when no list has been stored.
                var cachedCards = new Cache<List<CardDto>>();

                var cards = Preferences.Get<Cache<List<CardDto>>>(null).Clone();
                if (cards != null)
                {
                    cachedCards.DateTime = cards.DateTime;
                    cachedCards.Value = new List<CardDto>();
                    cards.Value.ForEach(x =>
                    {
                        // Per-card entries written by SetCardAsync win over the list's copy; a
                        // card with no entry of its own keeps the list's version, and list order
                        // is kept either way.
                        var cachedCard = GetCard(x.Number).Clone();
                        cachedCards.Value.Add(cachedCard?.Value ?? x);
                    });
                }
                else
                    cachedCards = null;

                return cachedCards;
            }

            // Only the list is written here; per-card entries stay as they are and will still
            // override it on the next read.
            set => Preferences.Set(value);
        }

        public Cache<IList<ProductGroupDto>> CachedProductGroups
        {
            get => Preferences.Get<Cache<IList<ProductGroupDto>>>(null).Clone();
            set => Preferences.Set(value);
        }

        public Cache<IList<ProductGroupDto>> CachedMapProductGroups
        {
            get => Preferences.Get<Cache<IList<ProductGroupDto>>>(null).Clone();
            set => Preferences.Set(value);
        }

        public Cache<CardDto> GetCard(string cardNumber)
            => Preferences.Get<Cache<CardDto>>(null, cardNumber);

        public void RemoveCard(string cardNumber)
            => Preferences.Set(null, cardNumber);

        public void SetCardTransactions(string cardNumber, List<TransactionDto> transactions)
        {
            var cache = new Cache<List<TransactionDto>>(transactions);
            var key = $"{cardNumber}{TRANSACTION_LIST_SUFIJO}";
            Preferences.Set(cache, key);
        }

        public Cache<List<TransactionDto>> GetCardTransactions(string cardNumber)
        {
            var key = $"{cardNumber}{TRANSACTION_LIST_SUFIJO}";
            return Preferences.Get<Cache<List<TransactionDto>>>(null, key);
        }

        #endregion

        #region Local Data

        public async Task<Cache<List<CardDto>>> GetCachedCardsAsync()
        {
            TaskCompletionSource<Cache<List<CardDto>>> tcs = new TaskCompletionSource<Cache<List<CardDto>>>();
            Task.Run(() =>
            {
                // A getter that throws here leaves tcs without a result.
                tcs.SetResult(CachedCards);
            }).GetAwaiter();
            return await tcs.Task;
        }

        public async Task SetCachedCardsAsync(List<CardDto> cards)
        {
            // Stamps the cache with the local time at the moment of the call.
            await SetCachedCardsAsync(cards, DateTime.Now);
        }

        public async Task SetCachedCardsAsync(List<CardDto> cards, DateTime date)
        {
            Cache<List<CardDto>> cache = new Cache<List<CardDto>>
            {
                Value = cards,
                DateTime = date,
            };

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                try
                {
                    CachedCards = cache;
                    // The bool is only a completion signal; its value is never read.
                    tcs.SetResult(false);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();
            await tcs.Task;
        }

        public async Task SetCardAsync(Cache<CardDto> card)
        {
            if (card == null)
                return;

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                // The per-card entry is keyed by the card number, so a card with a null Value
                // fails here and the awaiting caller gets the exception.
                try
                {
                    Preferences.Set(card, card.Value.Number);
                    tcs.SetResult(false);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();
            await tcs.Task;
        }

        public async Task<Cache<CardDto>> GetCardAsync(string cardNumber)
        {
            TaskCompletionSource<Cache<CardDto>> tcs = new TaskCompletionSource<Cache<CardDto>>();
            Task.Run(() =>
            {
                tcs.SetResult(GetCard(cardNumber));
            }).GetAwaiter();
            return await tcs.Task;
        }

        public void SetCancellationFolio(string cardNumber, string folio)
        {
            var dictionary = GetCancellationFolios();

            // Adds or overwrites, so each card keeps only its latest folio.
            if (dictionary.ContainsKey(cardNumber))
                dictionary[cardNumber] = folio;
            else
                dictionary.Add(cardNumber, folio);

            // The whole dictionary is saved again, because all folios share one stored entry.
            SaveCancellationFolios(dictionary);
        }

        public string GetCancellationFolio(string cardNumber)
        {
            var dictionary = GetCancellationFolios();
            // Returns string.Empty, not null, for a card that has no folio.
            return dictionary.ContainsKey(cardNumber) ? dictionary[cardNumber] : string.Empty;
        }

        public void SaveCancellationFolios(Dictionary<string, string> dictionary)
            => Preferences.Set(dictionary, CANCELLATION_FOLIO_SUFIJO);

        public Dictionary<string, string> GetCancellationFolios()
            => Preferences.Get<Dictionary<string, string>>(null, CANCELLATION_FOLIO_SUFIJO) ?? new Dictionary<string, string>();

        #endregion
    }
}
