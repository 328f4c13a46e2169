// Stand-in for Xamarin.Google.Android.Play.Core.Review (the Play in-app review API): the review flow shows the
// store's review sheet over the app's activity as a window that back closes, leaving the user where they were. As
// the store limits how often the sheet appears, it is shown once in a run of the app (one Application object).
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Widget;

namespace Xamarin.Google.Android.Play.Core.Review
{
    public class ReviewInfo : Java.Lang.Object
    {
    }

    public interface IReviewManager : global::Android.Runtime.IJavaObject
    {
        Task RequestReviewFlow();

        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(Context context) => new ReviewManager();

        sealed class ReviewManager : Java.Lang.Object, IReviewManager
        {
            static Application shownIn;

            public Task RequestReviewFlow() => new Task(new ReviewInfo());

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                if (shownIn != activity.Application)
                {
                    shownIn = activity.Application;
                    new ReviewSheet(activity).Show();
                }
                return new Task(null);
            }
        }

        /// <summary>The store's review sheet over the activity.</summary>
        sealed class ReviewSheet : Dialog
        {
            public ReviewSheet(Activity activity) : base(activity)
            {
                SetContentView(new TextView(activity) { Text = "Rate this app" });
            }
        }
    }
}
