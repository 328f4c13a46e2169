/*
 * Forwards a dialog button click, with the dialog and the index of the clicked button, to
 * OnClickAction when that delegate is set.
 */
using System;
using Android.Content;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class DialogInterfaceOnClickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        public Action<IDialogInterface, int> OnClickAction { get; set; }

        public void OnClick(IDialogInterface dialog, int which)
        {
            OnClickAction?.Invoke(dialog, which);
        }
    }
}
