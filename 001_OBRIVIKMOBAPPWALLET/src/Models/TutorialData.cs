using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// One tutorial: its title, instructions and the pages of the carousel.
    /// </summary>
    public class TutorialData
    {
        #region Properties

        public string Title { get; set; }

        public string Instructions { get; set; }

        public IList<ItemList> Pages { get; set; }

        #endregion
    }
}
