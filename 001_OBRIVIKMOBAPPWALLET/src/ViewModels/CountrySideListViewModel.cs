/*
 * Shows the country list and returns the chosen country to the previous page.
 * ChangeCountryCodeCommand pops with NavigationType.Pop parameters that hold the CountryDto under
 * RegisterPhoneViewModel.PARAM_COUNTRY_CODE.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class CountrySideListViewModel : BaseViewModel
    {
        public List<CountryDto> Countrys { get; private set; }

        public IView View { get; set; }

        public ICommand ChangeCountryCodeCommand { get; private set; }

        public CountrySideListViewModel()
        {
            Countrys = Countrys.GetCountries();
            // The command parameter is cast to CountryDto, so a non-null value of any other type
            // throws.
            ChangeCountryCodeCommand = new Command(async x => await ChangeCountryCode((CountryDto)x));
        }

        static async System.Threading.Tasks.Task ChangeCountryCode(CountryDto country)
        {
            var param = new NavigationParameters(NavigationType.Pop);
            param.Add(RegisterPhoneViewModel.PARAM_COUNTRY_CODE, country);

            await NavigationService.PopAsync(param);
        }
    }
}
