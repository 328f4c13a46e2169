// Stand-in for Android.Preferences (Mono.Android): the app's default shared-preferences file.
using Android.Content;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>The "&lt;package&gt;_preferences" file of the app, as Android names it.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}
