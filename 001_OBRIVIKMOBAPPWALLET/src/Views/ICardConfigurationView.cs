/*
 * Describes a card configuration screen with card number, number color, product image, image color
 * and a list of ItemList configurations.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ICardConfigurationView : IView
    {
        string CardNumber { get; set; }
        string CardNumberColorString { get; set; }
        string CardProductImageName { get; set; }
        string CardProductImageColorString { get; set; }
        IList<ItemList> Configurations { get; set; }

        /// <summary>
        /// Takes a color string and a float transparency value.
        /// </summary>
        void SetColorAndTransparency(string colorString, float transparency);
    }
}
