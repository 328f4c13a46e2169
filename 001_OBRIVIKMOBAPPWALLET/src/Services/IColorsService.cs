/*
 * Declares a read-only palette of colors, each exposed as a string property, plus one GetValue
 * lookup. The first properties come in graded families: lighter and darker steps around Primary,
 * Secondary, Complementary and Base. These are followed by fixed named colors and a long run of
 * per-card or per-product entries. GetValue takes its key through CallerMemberName, so an
 * implementation can have each getter call GetValue() with no argument and receive its own
 * property name as the key. That lets one lookup serve every property.
 */
using System.Runtime.CompilerServices;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IColorsService
    {
        string PrimaryLighten40 { get; }
        string PrimaryLighten20 { get; }
        string Primary { get; }
        string PrimaryDarken20 { get; }
        string PrimaryDarken40 { get; }
        string SecondaryLighten40 { get; }
        string SecondaryLighten20 { get; }
        string Secondary { get; }
        string SecondaryDarken20 { get; }
        string SecondaryDarken40 { get; }
        string ComplementaryLighten40 { get; }
        string ComplementaryLighten20 { get; }
        string Complementary { get; }
        string ComplementaryDarken20 { get; }
        string ComplementaryDarken40 { get; }
        string BaseLighten80 { get; }
        string BaseLighten40 { get; }
        string BaseLighten20 { get; }
        string BaseLighten10 { get; }
        string Base { get; }
        string BaseDarken20 { get; }
        string BaseDarken40 { get; }
        string BaseDarken70 { get; }
        string Facebook { get; }
        string Success { get; }
        string Red { get; }
        string On { get; }
        string DeepBlue { get; }
        string LightBlue { get; }
        string White { get; }
        string Black { get; }
        string Despensas { get; }
        string PinDespensas { get; }
        string TAG { get; }
        string Maquila_Servifacil { get; }
        string TicketCar { get; }
        string PinTicketCar { get; }
        string EcovaleFuel { get; }
        string TicketResturante { get; }
        string PinTicketResturante { get; }
        string TAG_2 { get; }
        string Maquila_G500 { get; }
        string Regalo { get; }
        string PinRegalo { get; }
        string SectPublico { get; }
        string Plus { get; }
        string PinPlus { get; }
        string Vestimenta { get; }
        string PinVestimenta { get; }
        string TAG_TC_4 { get; }
        string Empresarial { get; }
        string PinEmpresarial { get; }
        string Inactivo { get; }
        string Papel { get; }
        string Fleet { get; }
        string Teletrabajo { get; }
        string PinTeletrabajo { get; }
        string Maquila_CarBus { get; }
        string Maquila_PRIVARIA { get; }
        string Maquila_Torravel { get; }
        string Maquila_SelvoFen { get; }

        /// <summary>
        /// Called with no argument from inside a getter, propertyName becomes that getter's name,
        /// for example "Primary". A caller outside a property must pass the name explicitly, or the
        /// key becomes the calling method's own name.
        /// </summary>
        string GetValue([CallerMemberName] string propertyName = null);
    }
}
