/*
 * Describes a view that holds the QuestionDto items shown as cancellation reasons.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ICancelAccountView : IView
    {
        IEnumerable<QuestionDto> ReasonsList { get; set; }
    }
}
