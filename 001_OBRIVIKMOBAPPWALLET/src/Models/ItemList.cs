using System.Collections.Generic;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A menu, option or tutorial page entry: text, image name, the command run on tap, and any
    /// entries grouped under it.
    /// </summary>
    public class ItemList
    {
        #region Properties

        public string Text { get; set; }

        public string ImageName { get; set; }

        public ICommand Command { get; set; }

        public IList<ItemList> SubList { get; set; }

        #endregion

        #region Constructors

        public ItemList()
        {
        }

        public ItemList(string text, string imageName)
        {
            Text = text;
            ImageName = imageName;
        }

        public ItemList(string text, string imageName, ICommand command) : this(text, imageName)
        {
            Command = command;
        }

        #endregion
    }
}
