/*
 * Holds a lock message's title, text, number and email; Newtonsoft attributes map each property to
 * its JSON key.
 */
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class LockMessageDto
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Message is read from and written to the JSON key "Mobile", not "Message".
        /// </summary>
        [JsonProperty("Mobile")]
        public string Message { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }
    }
}
