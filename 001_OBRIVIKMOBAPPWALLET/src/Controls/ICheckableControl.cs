/*
 * Contract for a control that holds a checked flag, can invert it, carries a tap command and
 * raises a change event.
 */
using System;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.Controls
{
    public interface ICheckableControl
    {
        bool Checked { get; set; }

        bool Invert();

        ICommand OnTapCommand { get; set; }

        event EventHandler<EventArgs> CheckedChanged;
    }
}
