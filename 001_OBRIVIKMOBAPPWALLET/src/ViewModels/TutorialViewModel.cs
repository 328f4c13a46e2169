/*
 * Builds a fixed catalogue of eight tutorials when the view model is constructed and turns it into
 * a menu when the view loads. Each tutorial has a title, an instruction text and two to five
 * pages, and each page pairs a step string with an image resource name. Every image name ends in a
 * suffix for the current language. Selecting a menu entry sends an analytics event with the
 * tutorial's position, then pushes the carousel screen with that tutorial's data.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Tutorial view model.
    /// </summary>
    public class TutorialViewModel : BaseViewModel
    {
        /// <summary>
        /// Built once in the constructor and never replaced, so the order of entries is also the
        /// index reported to analytics.
        /// </summary>
        private readonly IList<TutorialData> tutorials;

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>The view.</value>
        public ITutorialView View { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:OBRIVIK.MOB.APP.WALLET.ViewModels.TutorialViewModel"/> class.
        /// </summary>
        public TutorialViewModel()
        {
            // Computed once at construction, so a language change after that does not alter the
            // image names. For example, if CurrentLanguage yields es, the first page image becomes
            // tutorial_add_card_step_1_es.
            var languageSufix = $"_{GeneralService.CurrentLanguage}";

            // Eight entries in menu order: add card, my cards, transactions, where to buy,
            // profile, deals, CVV, cancel card. They have 3, 3, 2, 2, 3, 4, 4 and 5 pages
            // respectively.
            tutorials = new List<TutorialData>
            {
                new TutorialData
                {
                    // Every page uses the two-argument ItemList constructor: the localized step
                    // text, then an image name following the pattern prefix_step_N plus the
                    // language suffix. A new step needs a matching image for each supported
                    // language.
                    Title = Strings.TutorialAddCardTitle,
                    Instructions = Strings.TutorialAddCardInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialAddCardStep1, $"tutorial_add_card_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialAddCardStep2, $"tutorial_add_card_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialAddCardStep3, $"tutorial_add_card_step_3{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialMyCardsTitle,
                    Instructions = Strings.TutorialMyCardsInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialMyCardsStep1, $"tutorial_cards_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialMyCardsStep2, $"tutorial_cards_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialMyCardsStep3, $"tutorial_cards_step_3{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialTransactionsTitle,
                    Instructions = Strings.TutorialTransactionsInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialTransactionsStep1, $"tutorial_transactions_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialTransactionsStep2, $"tutorial_transactions_step_2{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialWhereToBuyTitle,
                    Instructions = Strings.TutorialWhereToBuyInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialWhereToBuyStep1, $"tutorial_where_to_buy_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialWhereToBuyStep2, $"tutorial_where_to_buy_step_2{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialProfileTitle,
                    Instructions = Strings.TutorialProfileInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialProfileStep1, $"tutorial_profile_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialProfileStep2, $"tutorial_profile_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialProfileStep3, $"tutorial_profile_step_3{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialDealsTitle,
                    Instructions = Strings.TutorialDealsInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialDealsStep1, $"tutorial_deals_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialDealsStep2, $"tutorial_deals_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialDealsStep3, $"tutorial_deals_step_3{languageSufix}"),
                            new ItemList(Strings.TutorialDealsStep4, $"tutorial_deals_step_4{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialCvvTitle,
                    Instructions = Strings.TutorialCvvInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialCvvStep1, $"tutorial_cvv_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialCvvStep2, $"tutorial_cvv_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialCvvStep3, $"tutorial_cvv_step_3{languageSufix}"),
                            new ItemList(Strings.TutorialCvvStep4, $"tutorial_cvv_step_4{languageSufix}")
                        }
                },
                new TutorialData
                {
                    Title = Strings.TutorialCancelCardTitle,
                    Instructions = Strings.TutorialCancelCardInstructions,
                    Pages = new List<ItemList>
                        {
                            new ItemList(Strings.TutorialCancelCardStep1, $"tutorial_cancel_card_step_1{languageSufix}"),
                            new ItemList(Strings.TutorialCancelCardStep2, $"tutorial_cancel_card_step_2{languageSufix}"),
                            new ItemList(Strings.TutorialCancelCardStep3, $"tutorial_cancel_card_step_3{languageSufix}"),
                            new ItemList(Strings.TutorialCancelCardStep4, $"tutorial_cancel_card_step_4{languageSufix}"),
                            new ItemList(Strings.TutorialCancelCardStep5, $"tutorial_cancel_card_step_5{languageSufix}")
                        }
                }
            };
        }

        /// <summary>
        /// Ons the view loaded.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // A fresh list with fresh commands is built on every load, replacing whatever the view
            // held before.
            var optionList = new List<ItemList>();

            // Each lambda gets its own x from ForEach, so every command is bound to its own
            // tutorial rather than the last one iterated.
            tutorials.ToList().ForEach(x => optionList.Add(new ItemList
            {
                Text = x.Title,
                Command = new Command(async () =>
                {
                    // IndexOf runs when the entry is tapped and reports the entry's position in
                    // the constructor list, for example 6 for the CVV tutorial.
                    AnalyticsService.OpenSpecificTutorialEvent(tutorials.IndexOf(x));
                    // The carousel reads this value under PARAM_DATA on push and pops itself if it
                    // is null, so x must be passed under that exact key.
                    await NavigationService.PushAsync(nameof(TutorialCarouselViewModel), TutorialCarouselViewModel.PARAM_DATA, x);
                })
            }));

            // Assigned only after the loop finishes, so the view receives the complete list at
            // once.
            View.OptionList = optionList;
            View.WelcomeMessage = Strings.TutorialViewWelcomeMessage;
            View.Question = Strings.TutorialViewQuestion;
        }
    }
}
