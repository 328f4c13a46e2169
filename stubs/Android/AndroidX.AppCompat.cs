// Stand-in for AndroidX.AppCompat (Xamarin.AndroidX.AppCompat): the app-compat activity, dialog and dialog
// fragment, and drawable loading.
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(Context, Theme);
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
        /// <summary>The drawable of a resource (any kind); throws Resources.NotFoundException for an unknown id.</summary>
        public static Drawable GetDrawable(Context context, int resId) => context.Resources.GetDrawable(resId, context.Theme);
    }
}
