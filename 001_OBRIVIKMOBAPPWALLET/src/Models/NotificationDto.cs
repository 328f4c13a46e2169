using System;
using Newtonsoft.Json;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A notification received by push or listed by the server, kept on the device.
    /// </summary>
    public class NotificationDto
    {
        #region Properties

        public int Identifier { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime Date { get; set; }

        public NotificationType Type { get; set; }

        public Uri Url { get; set; }

        [JsonIgnore]
        public bool HasUrl => Url != null;

        public string Multimedia { get; set; }

        public bool IsSeen { get; set; }

        #endregion
    }
}
