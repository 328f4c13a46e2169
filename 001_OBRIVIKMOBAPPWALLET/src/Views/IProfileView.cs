/*
 * Adds an email field to the shared personal information form.
 */
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IProfileView : IUserPersonalInformationView
    {
        string Email { get; set; }
    }
}
