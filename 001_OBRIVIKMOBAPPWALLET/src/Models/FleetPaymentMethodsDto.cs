namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A payment method of a fleet card; Identifier is a CardTechnologyFleet value.
    /// </summary>
    public class FleetPaymentMethodsDto
    {
        #region Properties

        public int Identifier { get; set; }

        #endregion
    }
}
