using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Values handed to a view model when it is navigated to, keyed by the view model's parameter
    /// constants, plus the direction of the step that brought it there.
    /// </summary>
    public class NavigationParameters : Dictionary<ushort, object>
    {
        #region Properties

        /// <summary>
        /// Push for a new screen, Pop for a screen revealed again by going back.
        /// </summary>
        public NavigationType Type { get; }

        #endregion

        #region Constructors

        public NavigationParameters()
        {
        }

        public NavigationParameters(NavigationType type)
        {
            Type = type;
        }

        /// <summary>
        /// A null dictionary gives an empty set of parameters.
        /// </summary>
        public NavigationParameters(IDictionary<ushort, object> parameters) : this(NavigationType.Push, parameters)
        {
        }

        public NavigationParameters(NavigationType type, IDictionary<ushort, object> parameters) : base(parameters ?? new Dictionary<ushort, object>())
        {
            Type = type;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the value stored under key, or defaultValue when the key is missing or holds a
        /// value of another type. With remove set, the key is taken out after reading.
        /// </summary>
        public T GetValue<T>(ushort key, T defaultValue = default, bool remove = false)
        {
            if (!TryGetValue(key, out object value) || !(value is T typedValue))
            {
                return defaultValue;
            }

            if (remove)
            {
                Remove(key);
            }

            return typedValue;
        }

        #endregion
    }
}
