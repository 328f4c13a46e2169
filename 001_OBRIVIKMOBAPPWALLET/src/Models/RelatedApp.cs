using System;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Another app that serves some card products or factories, with where to open or get it.
    /// </summary>
    public class RelatedApp
    {
        #region Properties

        public string Name { get; set; }

        public IList<CardProduct> Products { get; set; }

        public IList<CardFactory> Factories { get; set; }

        public Uri AndroidPackageName { get; set; }

        public Uri IosDownloadUrl { get; set; }

        public Uri IosUri { get; set; }

        #endregion
    }
}
