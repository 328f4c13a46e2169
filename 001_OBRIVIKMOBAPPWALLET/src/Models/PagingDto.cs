namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Which page of a list to return; All asks for every record.
    /// </summary>
    public class PagingDto
    {
        #region Properties

        public bool All { get; set; }

        public int PageNumber { get; set; }

        public int PageRecords { get; set; }

        public int TotalRecords { get; set; }

        #endregion
    }
}
