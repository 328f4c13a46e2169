/*
 * Stores settings in a private SharedPreferences file named after the class, with every key
 * defaulting through CallerMemberName to the name of the calling member. PreviousVersionData opens
 * the app's default shared preferences and, when both LoggedIn and Confirmed are true there, makes
 * the string, bool and DateTime getters fall back to that older store for keys the current store
 * lacks. ClearPreviousVersionData wipes the older store and ends the fallback; it needs
 * PreviousVersionData to have run first so previousPreferences is set.
 */
using System;
using System.Runtime.CompilerServices;

using Android.App;
using Android.Content;
using Android.Preferences;

using OBRIVIK.MOB.APP.WALLET.Services;



namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public class PreferencesServices : IPreferencesService
    {

        #region fields
        private bool HasPreviousData;
        private readonly ISharedPreferences sharedPreferences;
        private ISharedPreferences previousPreferences;
        /// <summary>
        /// One editor created with the store is reused by every setter and by Clear.
        /// </summary>
        private readonly ISharedPreferencesEditor editor;

        #endregion


        public PreferencesServices()
        {
            if (sharedPreferences == null)
            {
                sharedPreferences = Application.Context.GetSharedPreferences(nameof(PreferencesServices), FileCreationMode.Private);
                editor = sharedPreferences.Edit();
            }
        }

        public string Get(string defaultValue, [CallerMemberName] string key = null)
        {
            var savedData = sharedPreferences.GetString(key, defaultValue);
            // Only a key missing from this store is read from the older store.
            if (!sharedPreferences.Contains(key) && HasPreviousData)
            {
                savedData = previousPreferences.GetString(key, defaultValue);
            }
            return savedData;
        }

        public bool Get(bool defaultValue, [CallerMemberName] string key = null)
        {
            var savedData = sharedPreferences.GetBoolean(key, defaultValue);
            if (!sharedPreferences.Contains(key) && HasPreviousData)
            {
                savedData = previousPreferences.GetBoolean(key, defaultValue);
            }
            return savedData;
        }

        /// <summary>
        /// Stored as a long of ticks where a negative value marks UTC: -N yields N ticks with Kind
        /// Utc, a positive N yields N ticks with unspecified Kind. A key absent from both stores
        /// returns defaultValue rather than a zero date.
        /// </summary>
        public DateTime Get(DateTime defaultValue, [CallerMemberName] string key = null)
        {
            long savedData;
            if (sharedPreferences.Contains(key))
            {
                savedData = sharedPreferences.GetLong(key, 0);
            }
            else if (HasPreviousData && previousPreferences.Contains(key))
            {
                savedData = previousPreferences.GetLong(key, 0);
            }
            else
            {
                return defaultValue;
            }

            if (savedData < 0)
            {
                return new DateTime(-savedData, DateTimeKind.Utc);
            }

            return new DateTime(savedData);
        }

        /// <summary>
        /// Reads the current store only, with no fallback to previous data.
        /// </summary>
        public int Get(int defaultValue, [CallerMemberName] string key = null)
        {
            return sharedPreferences.GetInt(key, defaultValue);
        }

        public void Set(string value, [CallerMemberName] string key = null)
        {
            editor.PutString(key, value);
            editor.Apply();
            editor.Commit();
        }

        public void Set(bool value, [CallerMemberName] string key = null)
        {
            editor.PutBoolean(key, value);
            editor.Apply();
            editor.Commit();
        }

        public void Set(int value, [CallerMemberName] string key = null)
        {
            editor.PutInt(key, value);
            editor.Apply();
            editor.Commit();
        }

        public void Clear()
        {
            editor.Clear();
            editor.Apply();
            editor.Commit();
        }

        /// <summary>
        /// For Android 10 or below
        /// </summary>
        [Obsolete("For Android 10 or below")]
        public bool PreviousVersionData()
        {
            // Older data counts only if both flags are true; e.g. LoggedIn true but Confirmed
            // missing leaves HasPreviousData false and the getters ignore the old store.
            previousPreferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            var loggedIn = previousPreferences.GetBoolean("LoggedIn", false);
            var confirmed = previousPreferences.GetBoolean("Confirmed", false);
            HasPreviousData = loggedIn && confirmed;
            return HasPreviousData;
        }

        public void ClearPreviousVersionData()
        {
            // A separate editor on the older store, not the field editor, so current settings are
            // untouched.
            var editor = previousPreferences.Edit();
            editor.Clear();
            editor.Apply();
            editor.Commit();
            HasPreviousData = false;
        }
    }
}
