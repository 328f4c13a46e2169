/*
 * Stores and reads string, bool and int preferences by key, and reads DateTime values.
 * CallerMemberName fills the key with the calling property's name, so a property can persist
 * itself with Set(value) and read itself with Get(default).
 */
using System;
using System.Runtime.CompilerServices;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IPreferencesService
    {
        void Set(string value, [CallerMemberName] string key = null);

        void Set(bool value, [CallerMemberName] string key = null);

        void Set(int value, [CallerMemberName] string key = null);

        string Get(string defaultValue, [CallerMemberName] string key = null);

        bool Get(bool defaultValue, [CallerMemberName] string key = null);

        int Get(int defaultValue, [CallerMemberName] string key = null);

        /// <summary>
        /// DateTime can be read, but no matching Set overload exists here.
        /// </summary>
        DateTime Get(DateTime defaultValue, [CallerMemberName] string key = null);

        void Clear();

        bool PreviousVersionData();

        void ClearPreviousVersionData();
    }
}
