/*
 * Sends a rating and comment from the view. On success it records that the current app version was
 * rated, thanks the user and closes the screen. If the rating was the maximum of 5, it asks
 * whether to open the app's store page.
 */
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class RateAppViewModel : BaseViewModel
    {
        private const int MAX_RATING = 5;

        public IRateAppView View { get; set; }

        public ICommand SendButtonCommand
        {
            get
            {
                return new Command(async () => await RateAppAsync());
            }
        }

        public async System.Threading.Tasks.Task RateAppAsync()
        {
            AnalyticsService.SendRateAppRequestEvent();

            await HudService.ShowProgressAsync();

            // Rating and comment are read from the view at the moment of sending.
            ApiResponse response = await ServiceLocator.Get<IRateAppApiService>().RateAsync(View.Rate, View.Comment, cancellationTokenSource);
            
            if (response.IsSuccess())
            {
                SessionService.CurrentVersionIsRated = true;

                // The rated app version is stored alongside the flag.
                SessionService.VersionRated = GeneralService.AppVersion;

                await HudService.HideProgressAsync();

                await HudService.ShowSuccessAsync(Strings.RateAppThanks);

                await NavigationService.PopAsync();

                // Only a rating of exactly 5 leads to the store question; for example, a 4 ends
                // here.
                var questionRedirect = View.Rate == MAX_RATING;

                if (questionRedirect)
                {
                    // The answer replaces the flag, so the store opens only when the user agrees.
                    questionRedirect = await HudService.ShowQuestionAsync(Strings.RateAppThanks, Strings.RateAppStoreQuestion, Strings.RateAppGoToStore, Strings.RateAppSkipStore);
                }

                if (questionRedirect)
                {
                    await GeneralService.ShowAppInStoreAsync();
                }
            }
            else
            {
                // After the shared error handling, the screen is popped and progress hidden in
                // this branch as well.
                await HandleErrorAsync(response, async () => await RateAppAsync());
                await NavigationService.PopAsync();
                await HudService.HideProgressAsync();
            }
        }
    }
}
