/*
 * Serves color hex values by name from the bundled resources JSON. The constructor loads the file
 * once and keeps the array found at list.colors. Each element of that array holds its own colors
 * array of name and value entries. Most property getters call GetValue with no argument, so
 * CallerMemberName makes the property's own name the lookup key. Properties whose names contain
 * underscores pass an explicit key instead. GetValue removes dashes from stored names before
 * comparing, removes the hash sign from the value, and throws when no entry matches. The three
 * Maquila aliases at the end return other properties rather than looking up keys of their own.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using Newtonsoft.Json.Linq;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <inheritdoc />
    public class UxColorsService : IColorsService
    {
        /// <summary>
        /// Outer group array. GetValue searches the inner colors array of every element of it.
        /// </summary>
        private readonly JArray colors;

        #region  IColorsService implementation
        /// <inheritdoc />
        public string PrimaryLighten40
        {
            get
            {
                // CallerMemberName supplies PrimaryLighten40 as the key. A stored name matches
                // when it equals that key once its dashes are removed.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PrimaryLighten20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Primary
        {
            get
            {
                // Because the property name is the key, renaming a property changes what is looked
                // up. A renamed property throws ArgumentException until the JSON holds a matching
                // name.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PrimaryDarken20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PrimaryDarken40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string SecondaryLighten40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string SecondaryLighten20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Secondary
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string SecondaryDarken20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string SecondaryDarken40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string ComplementaryLighten40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string ComplementaryLighten20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Complementary
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string ComplementaryDarken20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string ComplementaryDarken40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseLighten80
        {
            get
            {
                // The number is part of the key, not a computed shade. Each variant must exist as
                // its own entry.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseLighten40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseLighten20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseLighten10
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Base
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseDarken20
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseDarken40
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string BaseDarken70
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Facebook
        {
            get
            {
                // Every read repeats the full search over all groups, because no value is cached
                // between calls.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Success
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Red
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string On
        {
            get
            {
                // The comparison uses ordinal string equality, so it is case-sensitive. A stored
                // name that differs only in case does not match On.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string DeepBlue
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string LightBlue
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string White
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Black
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Despensas
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinDespensas
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string TAG
        {
            get
            {
                // TAG is matched as written. The other TAG properties pass explicit keys because
                // GetValue removes only dashes, never underscores.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Maquila_Servifacil
        {
            get
            {
                // Explicit key: without it the lookup would search for Maquila_Servifacil with its
                // underscore and find no entry.
                return this.GetValue("MaquilaServifacil");
            }
        }
        
        /// <inheritdoc />
        public string TicketCar
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinTicketCar
        {
            get
            {
                // Pin-prefixed properties are separate entries and are not derived from the
                // matching base color.
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string EcovaleFuel
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string TicketResturante
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinTicketResturante
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string TAG_2
        {
            get
            {
                // The key TAG2 drops the underscore from the property name TAG_2.
                return this.GetValue("TAG2");
            }
        }

        /// <inheritdoc />
        public string Maquila_G500
        {
            get
            {
                // Maquila_PRIVARIA returns this same lookup.
                return this.GetValue("MaquilaG500");
            }
        }

        /// <inheritdoc />
        public string Regalo
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinRegalo
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string SectPublico
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Plus
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinPlus
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Vestimenta
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinVestimenta
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string TAG_TC_4
        {
            get
            {
                // Both underscores are dropped to form the key TAGTC4.
                return this.GetValue("TAGTC4");
            }
        }

        /// <inheritdoc />
        public string Empresarial
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinEmpresarial
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Inactivo
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Papel
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Fleet
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Teletrabajo
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string PinTeletrabajo
        {
            get
            {
                return this.GetValue();
            }
        }

        /// <inheritdoc />
        public string Maquila_CarBus
        {
            get
            {
                // Maquila_SelvoFen returns this same lookup, just as Maquila_Torravel returns
                // Maquila_Servifacil.
                return this.GetValue("MaquilaCarBus");
            }
        }

        /// <inheritdoc />
        public string Maquila_PRIVARIA => Maquila_G500;

        /// <inheritdoc />
        public string Maquila_Torravel => Maquila_Servifacil;

        /// <inheritdoc />
        public string Maquila_SelvoFen => Maquila_CarBus;
        #endregion

        /// <summary>
        /// Instantiate a new object.
        /// </summary>
        public UxColorsService()
        {
            // The resources file is read and parsed once, at construction. Every later lookup
            // works on the kept colors array.
            var resources = "resources".FileTo<JObject>();
            var jsonList = resources.SelectToken("list").Value<JObject>();
            this.colors = jsonList.SelectToken("colors").Value<JArray>();
        }

        /// <summary>
        /// Return the color hexadecimal value from the name key
        /// </summary>
        /// <param name="propertyName">The key name to find the color</param>
        public string GetValue([CallerMemberName]string propertyName = null)
        {
            // Flattens every group and entry pair, removes dashes from each entry name, compares
            // the result with propertyName, and takes the first matching value. For example, a
            // stored name Base-Darken-20 matches the key BaseDarken20. An earlier group wins over
            // later groups that hold the same name.
            var response = this.colors.SelectMany(color => color.SelectToken("colors").Value<JArray>(), (color, internalColor) => new
            {
                color,
                internalColor
            })
            .Where(a => a.internalColor.Value<string>("name").Replace("-", string.Empty) == propertyName)
            .Select(a => a.internalColor.Value<string>("value"))
            .FirstOrDefault();

            if (response != null)
            {
                // Every hash sign is removed, so #1A2B3C becomes 1A2B3C.
                return response.Replace("#", string.Empty);
            }

            // Reached when no entry matches, or when the matched entry has no value. The message
            // starts with the key that was searched.
            throw new System.ArgumentException(propertyName + " Color not Found");
        }
    }
}
