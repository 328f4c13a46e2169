/*
 * Declares one call that creates the methods list; it does not extend IView.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IVerificationMethodView
    {
        void CreateMethodsList();
    }
}
