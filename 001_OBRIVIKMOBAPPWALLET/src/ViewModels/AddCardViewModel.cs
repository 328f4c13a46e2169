/*
 * Drives the add-card screen. Each change to the card-number entry is matched against cached
 * product prefixes, a fixed gift-card prefix and tag lengths to choose the product, colors, image
 * and whether adding is enabled. On submit, a 16-digit number with the premium prefix moves to a
 * second serial-number stage; any other number is sent to the service, and a failed response is
 * routed by its numeric code. serialNumberStage, product and tokenType carry detection results
 * into AddCardAsync, so detection must run before submit. The back command is replaced in place to
 * step back out of the expiration section and the serial stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Helpers.AddCard;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class AddCardViewModel : BaseViewModel
    {
        public IAddCardView View { get; set; }
        public ICommand AddCardCommand => new Command(async () => await AddCardAsync());
        public ICommand CardNumberChangeCommand => new Command(OnMainEntryChange);
        /// <summary>
        /// Each read of these properties builds a new Command. The expiration one enables adding
        /// only while the revealed month, year and CVV are all filled.
        /// </summary>
        public ICommand ExpirationDateValidationCommand => new Command(() => View.CanAddCard = IsViewContainerDate());
        public ICommand ShowCvvInfoCommand { get; private set; }

        /// <summary>
        /// Entry lengths that mark the number as a chip tag with the NFC token type, but only when
        /// no product or gift card matched.
        /// </summary>
        private readonly int[] TAG_LENGTHS = { 9, 14, 15 };
        public static readonly ushort PARAM_ISGOBACK;
        /// <summary>
        /// The serial entry must be exactly 10 characters. A 16-digit number starting with
        /// PREMIUM_BIN is detected as the gift card, and on submit it also starts the serial stage.
        /// </summary>
        private const ushort PREMIUM_SERIAL_NUMBER_LENGTH = 10;
        private const ushort PREMIUM_CARD_NUMBER_LENGTH = 16;
        private const string PREMIUM_BIN = "52694901";

        /// <summary>
        /// Set when a premium number is submitted. While it is set, OnMainEntryChange checks only
        /// the serial length and skips product detection.
        /// </summary>
        private bool serialNumberStage;
        /// <summary>
        /// Overwritten only when a card is detected, so an entry that matches nothing keeps the
        /// previous product for submit.
        /// </summary>
        private CardProduct? product;
        private string tokenType;

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Runs detection once, so the colors, image and add button match any number already in
            // the entry.
            OnCardNumberChange();

            ShowCvvInfoCommand = new Command(async () => await HudService.ShowImageWithExplanationAsync("cvv_image", Strings.ActivateCvvViewCvvExplanation, Strings.ActivateCvvViewCvvContinue));

            OnBackCommand = new Command(async () =>
            {
                // Back first collapses the revealed expiration and CVV section and re-runs
                // detection; it leaves the screen only when that section is already hidden.
                if (!View.ViewExpirationDateHidden)
                {
                    View.ViewExpirationDateHidden = true;
                    OnMainEntryChange();
                }
                else
                {
                    await NavigationService.PopAsync();
                }
            });
        }

        private void OnMainEntryChange()
        {
            if (serialNumberStage)
            {
                // Example: in the serial stage, a 9-character entry disables adding and a
                // 10-character entry enables it.
                View.CanAddCard = View.CardNumber.Length == PREMIUM_SERIAL_NUMBER_LENGTH;
                return;
            }

            OnCardNumberChange();
        }

        private bool IsViewContainerDate()
        {
            return !View.ViewExpirationDateHidden &&
                   !string.IsNullOrEmpty(View.MonthExpire) && !string.IsNullOrEmpty(View.YearExpire) && !string.IsNullOrEmpty(View.Cvv);
        }

        private bool IsValidDate()
        {
            // The year is converted first because the month check takes it as input. The result
            // also fires an ok or error analytics event tagged with the current product.
            var expirationYear = View.YearExpire.ConvertFullExpirationYear(2);
            var isExpirationMonthValid = View.MonthExpire.ExpirationMonthValidation(expirationYear);
            var isExpirationYearValid = expirationYear.ExpirationYearValidation();

            var isValidDate = isExpirationMonthValid && isExpirationYearValid;
            if (isValidDate)
            {
                AnalyticsService.AddCardDateExpírationOkEvent(product);
            }
            else
            {
                AnalyticsService.AddCardDateExpírationErrorEvent(product);
            }

            return isValidDate;
        }

        private void OnCardNumberChange()
        {
            CardDto card = null;
            tokenType = null;

            var canAdd = false;
            // This is null for a non-numeric entry and a fresh ProductDto when no prefix matches.
            // The pattern below accepts only a result with a positive expected length.
            var productResult = GetProductByCardNumber();

            if (productResult is { CardNumberLength: > 0 })
            {
                card = new CardDto
                {
                    ProductNullable = (CardProduct)productResult.Identifier,
                    Number = View.CardNumber
                };
                // Example: a product expecting 16 digits shows its colors as soon as its prefix is
                // typed, but adding stays disabled until the entry is exactly 16 characters long.
                canAdd = View.CardNumber?.Length == productResult.CardNumberLength;
            }

            // valida si es tarjeta Regalo RedMaxima - Banda
            if (IsRegaloRedMaxima(card))
            {
                // The gift card replaces any product match and is addable at once. A
                // premium-prefixed 16-digit number passes the check even when a cached product
                // matched it.
                card = new CardDto { ProductNullable = CardProduct.TicketRegaloRedMaximaBanda };
                canAdd = true;
            }

            if (card is not null)
            {
                View.ProductColorString = card.GetProductColorString();
                View.BalanceLayoutColorString = ColorsService.White;
                View.ProductImageName = card.GetProductImageName();
            }
            else
            {
                // Reached only when nothing matched. An entry of 9, 14 or 15 characters becomes a
                // chip tag; any other entry gets the inactive look with no image.
                if (View.CardNumber is not null && TAG_LENGTHS.Contains(View.CardNumber.Length))
                {
                    canAdd = true;
                    card = new CardDto { ProductNullable = CardProduct.TicketCar3Chip };
                    View.ProductColorString = ColorsService.TAG_TC_4;
                    View.BalanceLayoutColorString = ColorsService.White;
                    View.ProductImageName = card.GetProductImageName();
                    tokenType = nameof(CardTechnology.TagNFC);
                }
                else
                {
                    View.ProductColorString = ColorsService.White;
                    View.BalanceLayoutColorString = ColorsService.Inactivo;
                    View.ProductImageName = string.Empty;
                }
            }

            View.CanAddCard = canAdd;

            if (card is not null)
            {
                product = card.Product;
            }
        }

        private bool IsRegaloRedMaxima(CardDto card)
        {
            if (!View.CardNumber.IsNumber())
            {
                return false;
            }

            // A 10-digit number counts as the gift card only when no cached product matched. A
            // 16-digit number counts whenever its first digits equal PREMIUM_BIN.
            if (card is null && View.CardNumber?.Length == PREMIUM_SERIAL_NUMBER_LENGTH)
            {
                return true;
            }

            return View.CardNumber?.Length == PREMIUM_CARD_NUMBER_LENGTH && View.CardNumber?[..PREMIUM_BIN.Length] == PREMIUM_BIN;
        }

        private ProductDto GetProductByCardNumber()
        {
            if (!View.CardNumber.IsNumber())
            {
                return null;
            }

            ProductDto result = new();
            // A missing cache gives an empty list, so the fresh ProductDto is returned.
            var productGroups = Cache.CachedProductGroups?.Value?.ToList() ?? new List<ProductGroupDto>();
            productGroups.ForEach(group =>
            {
                group.ProductList.ToList().ForEach(product =>
                {
                    // Every product in every group is tested, and each match overwrites result.
                    // When several prefixes match, the last one in cache order wins, not the
                    // longest. The length check keeps the range slice from throwing on short
                    // entries.
                    if (View.CardNumber?.Length >= product.Bin.Length)
                    {
                        if (View.CardNumber?[..product.Bin.Length] == product.Bin)
                        {
                            result = product;
                        }
                    }
                });
            });
            return result;
        }

        public async Task AddCardAsync()
        {
            // The card is built from the detection state, so the entry handlers must already have
            // run for the current number.
            CardDto card = new(View.CardNumber)
            {
                ProductNullable = product,
                TokenType = tokenType
            };

            // Date and CVV are validated and attached only when the section is revealed and
            // filled; if either is invalid, an alert is shown and the submit stops.
            if (IsViewContainerDate())
            {
                var validDate = IsValidDate();

                var validCvv = View.Cvv.IsValidCVV();

                if (!validDate || !validCvv)
                {
                    await HudService.ShowAlertAsync(Strings.AppName, Strings.ActivateCvvIncorrectData);
                    return;
                }

                // Example: a month entered as "3" is stored as "03".
                card.ExpirationMonth = int.Parse(View.MonthExpire).ToString("D2");
                card.ExpirationYear = View.YearExpire;
                card.PhysicalCVV = View.Cvv;
            }

            // A premium-prefixed 16-digit number is not sent yet; the view switches to serial
            // entry instead. Once the entry holds the 10-character serial, the next submit fails
            // this check and reaches the service.
            if (card.Number.Length == PREMIUM_CARD_NUMBER_LENGTH && card.Number[..PREMIUM_BIN.Length] == PREMIUM_BIN)
            {
                serialNumberStage = true;
                View.GoToSerialNumber(card);

                // The replacement back command puts the saved command back when it runs, so the
                // next back press follows the normal logic.
                var currentBackComand = OnBackCommand;
                OnBackCommand = new Command(() =>
                {
                    serialNumberStage = false;
                    View.ReturnTocardNumber(card);

                    OnBackCommand = currentBackComand;
                    OnMainEntryChange();
                });
                OnMainEntryChange();
                return;
            }

            await HudService.ShowProgressAsync();
            var response = await card.AddAsync(cancellationTokenSource);
            AnalyticsService.AddNewCardTapped();
            if (response.IsSuccess())
            {
                AnalyticsService.AddCardResultSuccessfulEvent(card);
                await HudService.HideProgressAsync();
                await HudService.ShowSuccessAsync(Strings.AddCardViewCardAdded);
                // The previous screen receives the list-changed key and the new card before the
                // card's landing is shown.
                await NavigationService.PopAsync(HomeViewModel.PARAM_CARD_LIST_CHANGED, response.Result);
                await response.Result.ShowLandingAsync();
            }
            else
            {
                AnalyticsService.AddCardResultFailedEvent(card);
                await ShowError(response);
            }
        }

        private async Task ShowError(ApiResponse resp)
        {
            // Progress is hidden first, so no branch leaves it showing, including the one for a
            // null response.
            await HudService.HideProgressAsync();
            if (resp == null)
                return;

            // An unparsable code leaves 0 and falls to the default branch, which offers
            // AddCardAsync as the retry action.
            _ = int.TryParse(resp.Code, out var responseCode);
            switch (responseCode)
            {
                case 5:
                    // The additional-data screen gets a new card with only the number and product;
                    // date, CVV and token type are not carried over.
                    await NavigationService.PushAsync(nameof(AddCardAdditionalDataViewModel), AddCardAdditionalDataViewModel.PARAM_CARD,
                                                      new CardDto(View.CardNumber) { ProductNullable = product });
                    break;
                case 2207:
                    // Reveals the expiration and CVV fields and keeps adding disabled until
                    // ExpirationDateValidationCommand finds them filled.
                    View.ViewExpirationDateHidden = false;
                    View.CanAddCard = false;
                    break;
                case 2215:
                case 3002:
                    await HudService.ShowAlertAsync(Strings.AppName, resp.ErrorMessage);
                    break;
                case 2210:
                case 2214:
                case 2216:
                    await HandleAddCardCodeError(resp);
                    break;
                case 10022:
                    await HandleErrorActivateExpense(resp.ErrorMessage);
                    break;
                default:
                    await HandleErrorAsync(resp, async () => await AddCardAsync());
                    break;
            }
        }

        private async Task HandleErrorActivateExpense(string errorMessage)
        {
            if (ServiceLocator.Get<IAppStoreService>().IsHuawei)
            {
                await HudService.ShowAlertAsync(Strings.DescriptionHuaweiAlertExpense);
                return;
            }

            // The error message is parsed as the related app to open. The dictionary keys are
            // AlertViewModel's constants: continue closes the alert and cancel opens the app.
            RelatedApp app = await errorMessage.DeserializeObjectAsync<RelatedApp>();
            var parameters = new Dictionary<ushort, object>()
            {
                { AlertViewModel.PARAM_TITLE, Strings.TitleToAlertExpense },
                { AlertViewModel.PARAM_MESSAGE, Strings.DescriptionToAlertExpense},
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_mobile_phone" },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.ButtonOkToAlertExpense},
                { AlertViewModel.PARAM_CONTINUE_FUNC, new Func<Task>(() => NavigationService.PopAsync()) },
                { AlertViewModel.PARAM_CANCEL_TEXT, Strings.ButtonGotoAppAlertExpense},
                { AlertViewModel.PARAM_CANCEL_FUNC, new Func<Task>(async () => { await GeneralService.OpenRelatedAppAsync(app); }) }
            };

            await NavigationService.PushAsync(nameof(AlertViewModel), parameters);
        }

        private static async Task HandleAddCardCodeError(ApiResponse response)
        {
            // The code is parsed again and cast to ApiServiceErrorCode. A handler from the factory
            // takes precedence; without one, the server message is shown.
            int.TryParse(response.Code, out int responseCode);
            await HudService.HideProgressAsync();

            IHandleErrorAddCard handleError = HandleErrorAddCardFactory.Create((ApiServiceErrorCode)responseCode);
            if (handleError != null)
                await handleError.Handle(response);
            else
                await HudService.ShowAlertAsync(Strings.AppName, response.ErrorMessage);
        }
    }
}
