using System;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Cache
    /// </summary>
    public class Cache<T>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the date time
        /// </summary>
        /// <value>The date time.</value>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        /// <value>The value.</value>
        public T Value { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache{T}"/> class.
        /// </summary>
        public Cache()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache{T}"/> class.
        /// </summary>
        /// <param name="value">Value.</param>
        public Cache(T value)
        {
            // The timestamp uses local time at construction, so freshness checks must compare it
            // against DateTime.Now and not UtcNow.
            this.Value = value;
            this.DateTime = DateTime.Now;
        }

        #endregion
    }
}
