using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    /// <summary>
    /// Settings screen with options, social links and version.
    /// </summary>
    public interface IMoreView : IView
    {
        string Version { get; set; }
        List<ItemList> OptionList { get; set; }
        List<ItemList> SocialNetworkList { get; set; }
        void RemoveOptionList(ItemList itemList);
        void SetCopyRightLabelText(string text);
    }
}
