/*
 * Builds the settings screen for one card and runs that card's cancellation flow. Navigated reads
 * the card from the push parameters and fills View with the card's look. CreateOptions then builds
 * grouped option lists, each entry bound to a command. Cancelling goes through a reason alert,
 * then biometric or password confirmation, then the API call; the folio is then cached and shown,
 * and the screen pops back with the card. View must be set before navigation, because
 * InitializeView writes to it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class CardConfigurationViewModel : BaseViewModel
    {
        /// <summary>
        /// Key under which the pushing screen stores the CardDto in the navigation parameters.
        /// </summary>
        public static readonly ushort PARAM_CARD = 0;

        public ICardConfigurationView View { get; set; }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Work happens only on a push, so returning to this screen from a child screen keeps
            // the options already built.
            if (navParams != null && navParams.IsPushed())
            {
                var card = navParams.GetValue<CardDto>(PARAM_CARD);

                if (card == null)
                {
                    // With no card there is nothing to configure, so the screen pops itself
                    // without awaiting. The return keeps InitializeView from dereferencing null.
                    NavigationService.PopAsync().GetAwaiter();
                    return;
                }

                InitializeView(card);
            }
        }

        private void InitializeView(CardDto card)
        {
            View.CardNumber = card.GetMask();
            View.CardProductImageName = card.GetProductImageName();
            View.SetColorAndTransparency(card.GetProductColorString(), card.GetProductColorTransparency());
            View.CardNumberColorString = card.GetCardNumberColorString();
            // The product image mask colour is set only when the card asks for it; otherwise the
            // view keeps its current image colour.
            if (card.IsNeedApplyMask())
            {
                View.CardProductImageColorString = card.GetImageProductMaskColorString();
            }

            CreateOptions(card);
        }

        /// <summary>
        /// A group is added only when at least one child passed its flag, so a card that can be
        /// neither removed nor cancelled shows no admin group. Top-level order is admin, info,
        /// legal, then related apps.
        /// </summary>
        private void CreateOptions(CardDto card)
        {
            var configurations = new List<ItemList>();

            var adminConfigurations = new ItemList
            {
                ImageName = "ic_settings",
                Text = Strings.CardConfigAdmin,
                SubList = new List<ItemList>()
            };
            // Removal is confirmed through RemoveCardQuestionAsync. The callback pops with
            // HomeViewModel.PARAM_CARD_DELETED and the card, so the home screen receives which
            // card was deleted.
            AddOption(adminConfigurations.SubList, card.CanRemove(), Strings.CardConfigRemoveCard, "ic_next", async () => await RemoveCardQuestionAsync(card, () => NavigationService.Pop(HomeViewModel.PARAM_CARD_DELETED, card)));
            AddOption(adminConfigurations.SubList, card.CanCancel(), Strings.CardConfigCancelCard, "ic_next", async () => await ShowCardCancelAlertAsync(card));
            if (adminConfigurations.SubList.Any())
            {
                configurations.Add(adminConfigurations);
            }

            var infoConfigurations = new ItemList
            {
                ImageName = "ic_info_outlined",
                Text = Strings.CardConfigInfo,
                SubList = new List<ItemList>()
            };
            if (card.LandingUrl != null)
            {
                AddOption(infoConfigurations.SubList, true, Strings.KnowYourCard, "ic_next", async () =>
                {
                    // Once the landing has been shown, an in-app store review is requested.
                    await card.ShowLandingAsync(ShowLandingOn.Configuration);

                    ServiceLocator.Get<IAppStoreService>().RequestReviewInApp();
                });
            }
            if (card.CanShowEcomponentOption())
            {
                AddOption(infoConfigurations.SubList, true, Strings.CardDetailTitle, "ic_next", async () => await OnEComponentOptionClickedAsync(card));
            }
            if (infoConfigurations.SubList.Any())
            {
                configurations.Add(infoConfigurations);
            }

            AddLegalOptions(configurations, card.IsTicketEmpresarialFintech());
            // Related apps go straight into the top-level list rather than a group. Each label is
            // the GoToRelatedApp prefix joined directly to the app name.
            card.GetRelatedApps().ToList().ForEach(app => AddOption(configurations, true, $"{Strings.GoToRelatedApp}{app.Name}", "ic_open_related_app", async () => await GeneralService.OpenRelatedAppAsync(app)));

            View.Configurations = configurations;
        }

        private void AddLegalOptions(ICollection<ItemList> configurations, bool isFintech)
        {
            // The legal menu appears only for a fintech card, and only when the session holds a
            // legal-info response that is present and marked successful.
            if (!isFintech || SessionService.FintechLegalInfo == null || !SessionService.FintechLegalInfo.Success)
            {
                return;
            }

            var submenu = new ItemList
            {
                Text = Strings.LegalesTitle,
                SubList = new List<ItemList>()
            };
            // Labels depend on language: "es" uses Label, and any other language uses LabelEn.
            // Each entry opens its link through IUrlService.
            SessionService.FintechLegalInfo.Legales.ToList().ForEach(legal => AddOption(submenu.SubList, true, GeneralService.CurrentLanguage == "es" ? legal.Label : legal.LabelEn, "ic_next", async () => await ServiceLocator.Get<IUrlService>().OpenUrlAsync(legal.Link)));

            // Legal entries are not shown inline; this single option pushes MenuViewModel with the
            // submenu passed as PARAM_OPTIONS.
            var option = new ItemList
            {
                ImageName = "ic_hammer",
                Text = Strings.LegalesTitle,
                Command = new Command(async () => await NavigationService.PushAsync(nameof(MenuViewModel), MenuViewModel.PARAM_OPTIONS, submenu)),
            };
            configurations.Add(option);
        }

        /// <summary>
        /// When flag is false, nothing is added, so callers can pass a permission check directly.
        /// The action is wrapped in a Command; async lambdas passed as Action run as
        /// fire-and-forget.
        /// </summary>
        private void AddOption(ICollection<ItemList> list, bool flag, string text, string imageName, Action action)
        {
            if (flag)
            {
                list.Add(new ItemList
                {
                    Text = text,
                    ImageName = imageName,
                    Command = new Command(action)
                });
            }
        }

        private async Task ShowCardCancelAlertAsync(CardDto card)
        {
            var parameters = new CardCancelAlertParameters
            {
                TitleText = Strings.CancelCardAlertTitle,
                TitleTextColor = ColorsService.Primary,
                TitleTextSize = 16,
                ImageName = "ic_card_cancel",
                ExplanationText = Strings.CancelCardAlertExplanation,
                IndicationsText = Strings.CancelCardAlertInidications,
                ReasonPlaceholder = Strings.CancelCardAlertReasonPlaceholder,
                Reasons = new List<string>
                {
                    Strings.CancelCardAlertReasonOne,
                    Strings.CancelCardAlertReasonTwo,
                    Strings.CancelCardAlertReasonThree,
                    Strings.CancelCardAlertReasonFour,
                    Strings.CancelCardAlertReasonFive,
                },
                CancelButtonText = Strings.CancelCardAlertCancelButton,
                AcceptButtonText = Strings.CancelCardAlertAcceptButton
            };

            var response = await HudService.ShowCardCancelAlertAsync(parameters);
            // Separate analytics events record a confirmation and a dismissal. Only a successful
            // response moves on to confirming the cancellation.
            if (response.IsSuccess())
            {
                AnalyticsService.CancelCardConfirmEvent(card);

                await ConfirmCardCancelationAsync(card);
            }
            else
            {
                AnalyticsService.CancelCardCancelEvent(card);
            }
        }

        private async Task ConfirmCardCancelationAsync(CardDto card)
        {
            // With biometrics enabled, any result other than Success ends the flow with no
            // message. Otherwise the user types a password, which is used to log in again with the
            // session user's email.
            if (SessionService.UseBiometrics)
            {
                var biometricsResponse = await ServiceLocator.Get<IBiometricsService>().AuthenticateAsync(Strings.ConfirmCancelationCardBiometricTitle, Strings.ConfirmCancelationCardBiometricMessage, Strings.AlertDefaultCancelButtonText);
                if (biometricsResponse == BiometricResult.Success)
                {
                    await CancelCardAsync(card);
                }
            }
            else
            {
                var inputResponse = await HudService.ShowInputAlertAsync(Strings.ConfirmCancelationCardPasswordTitle, "ic_profile", Strings.ConfirmCancelationCardPasswordMessage, Strings.ConfirmCancelationCardPasswordPlaceholder, Strings.ConfirmCancelationCardPasswordAccept, Strings.ConfirmCancelationCardPasswordCancel);
                if (inputResponse.IsSuccess())
                {
                    await LoginAsync(SessionService.User.Email, inputResponse.Result, card);
                }
            }
        }

        /// <summary>
        /// Re-authenticates before cancelling. On failure, HandleErrorAsync gets a retry that
        /// repeats the login with the same credentials. On success, progress is left showing for
        /// CancelCardAsync, which hides it at its end.
        /// </summary>
        public async Task LoginAsync(string username, string password, CardDto card)
        {
            await HudService.ShowProgressAsync();

            var response = await UserApiService.LoginAsync(username, password, string.Empty, string.Empty, cancellationTokenSource);
            if (response.IsSuccess())
            {
                await CancelCardAsync(card);
            }
            else
            {
                await HandleErrorAsync(response, async () => await LoginAsync(username, password, card));
            }
        }

        public async Task CancelCardAsync(CardDto card)
        {
            await HudService.ShowProgressAsync();

            // A successful response's Result is the cancellation folio, which is both cached and
            // shown to the user.
            var response = await CardApiService.CancelAsync(card, cancellationTokenSource);
            if (response.IsSuccess())
            {
                // Progress is hidden first, so the success and folio alerts are not covered by the
                // spinner.
                await HudService.HideProgressAsync();

                await HudService.ShowSuccessAsync(Strings.CanceledCardSuccess);

                // The folio is cached under the card number, or under an empty string when card is
                // null.
                Cache.SetCancellationFolio(card?.Number ?? string.Empty, response.Result);

                await HudService.ShowCancellationFolioAsync(Strings.CancellationFolioAlertTitle, response.Result, Strings.CancellationFolioAlertMessage, Strings.CancellationFolioAlertButton);

                // Pops with PARAM_CANCELED_CARD and the card, passing the cancelled card back to
                // the previous screen.
                await NavigationService.PopAsync(CardDetailViewModel.PARAM_CANCELED_CARD, card);
            }
            else
            {
                await HandleErrorAsync(response, async () => await CancelCardAsync(card));
            }

            // Runs on both paths: after the success navigation, and after HandleErrorAsync
            // returns.
            await HudService.HideProgressAsync();
        }
    }
}
