/*
 * Describes a tutorial page with a welcome message, a question and a list of ItemList options.
 */
using System.Collections;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ITutorialView : IView  
    {
        string WelcomeMessage { get; set; }
        string Question { get; set; }

        IList<ItemList> OptionList { get; set; }
    }
}
