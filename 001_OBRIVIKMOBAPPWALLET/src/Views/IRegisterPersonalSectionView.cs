/*
 * Extends the personal information form with a terms check control and the terms text and link.
 */
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IRegisterPersonalSectionView : IUserPersonalInformationView
    {
        ICheckableControl TermsAndConditionsCheck { get; }
        string TermsAndConditionsText { get; set; }
        string TermsAndConditionsLink { get; set; }
    }
}
