/*
 * Contract for a slider control with an integer range, a current value and a change event.
 */
using System;

namespace OBRIVIK.MOB.APP.WALLET.Controls
{
    public interface ISliderControl
    {
        int MinValue { get; set; }
        int MaxValue { get; set; }
        int Value { get; set; }

        event EventHandler<EventArgs> ValueChanged;
    }
}
