using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// The view model for MorePage.
    /// </summary>
    public class MoreViewModel : BaseViewModel
    {
        /// <summary>
        /// The PARAM_CARD_LIST parameter key. 
        /// </summary>
        public static readonly ushort PARAM_CARD_LIST = 0;

        /// <summary>
        /// Recreated on every push by AddItemsList and null until then. OnViewAppearing removes
        /// this exact instance from the view, so it must be the same object that was added to the
        /// option list.
        /// </summary>
        ItemList rateAppItemList;

        /// <summary>
        /// Gets the UrlService object.
        /// </summary>
        private static IUrlService UrlService => ServiceLocator.Get<IUrlService>();

        /// <summary>
        /// Gets the EnvironmentService object.
        /// </summary>
        private static IEnvironmentService EnvironmentService => ServiceLocator.Get<IEnvironmentService>();

        /// <summary>
        /// Gets or sets the <see cref="IMoreView"/> for this <see cref="MoreViewModel"/>.
        /// </summary>
        public IMoreView View { get; set; }

        /// <summary>
        /// Gets the command for closing the current session.
        /// </summary>
        /// <value>The command for closing the current session.</value>
        public ICommand CloseSessionCommand { get; private set; }

        /// <summary>
        /// Gets the list of legal options.
        /// </summary>
        /// <value>The list of legal options.</value>
        public List<ItemList> LegalOptions { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MoreViewModel"/> class.
        /// </summary>
        public MoreViewModel()
        {
            // CloseSessionAsync is static, so this command captures no instance state.
            CloseSessionCommand = new Command(async () => await CloseSessionAsync());
        }

        /// <summary>
        /// When the view model navigated to the view.
        /// </summary>
        /// <param name="navParams">The current navigation parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // The menu is built only on a push; returning to this page by popping a child leaves
            // the existing list as it was.
            if (navParams.IsPushed())
            {
                // The card list is only checked for presence; its contents are never read. The
                // menu depends on SessionService.User instead.
                if (navParams?.GetValue<IList<CardDto>>(PARAM_CARD_LIST) == null)
                {
                    // The pop is started but not awaited, and Navigated returns right away without
                    // building a menu.
                    NavigationService.PopAsync().GetAwaiter();
                    return;
                }

                // The virtual-card flag is passed as hasAnyPlasticLessCard. When it is true, the
                // change-email and cancel-account rows are left out.
                AddItemsList(SessionService.User.HasAnyVirtualCard);
            }
        }

        /// <summary>
        /// When the view is loaded
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // The version text comes from a localized format string filled with
            // GeneralService.AppVersion.
            View.Version = string.Format(Strings.MoreViewVersionFormat, GeneralService.AppVersion);

            // Each entry loaded from "social_networks" becomes an icon-only ItemList. The lambda
            // captures its own socialNetwork, so each command logs and opens its own entry.
            View.SocialNetworkList = "social_networks".FileTo<IList<UniversalLinkData>>()
                .Select((socialNetwork) =>
                {
                    return new ItemList()
                    {
                        ImageName = socialNetwork.IconName,
                        Command = new Command(async () =>
                        {
                            AnalyticsService.SocialNetworkTapped(socialNetwork.IconName);
                            await UrlService.OpenAppAsync(socialNetwork);
                        })
                    };
                }).ToList();

            // The year is read from the device clock once, when the view loads.
            View.SetCopyRightLabelText($"{Strings.Copyright}{System.DateTime.Now.Year}");
        }

        /// <summary>
        /// Adds items to list list
        /// </summary>
        void AddItemsList(bool hasAnyPlasticLessCard)
        {
            List<ItemList> menu = new List<ItemList>();

            // Created first but appended last, so the final order is My Account, Legal, Help, then
            // Rate.
            rateAppItemList = new ItemList()
            {
                ImageName = "ic_star_outlined",
                Text = Strings.MoreViewItemRate,
                Command = new Command(async () =>
                {
                    AnalyticsService.RateUsButtonTapped();
                    await NavigationService.PushAsync(nameof(RateAppViewModel));
                })
            };

            AddMyAccountOption(menu, hasAnyPlasticLessCard);
            AddLegalOption(menu);
            AddHelpOption(menu);

            // The rate row is included only while the current version is unrated. If the version
            // gets rated later, OnViewAppearing removes it.
            if (!SessionService.CurrentVersionIsRated)
                menu.Add(rateAppItemList);

            View.OptionList = menu;
        }

        /// <summary>
        /// Adds <see cref="ItemList"/> list as My Account option.
        /// </summary>
        /// <param name="menu">The target list.</param>
        /// <param name="hasAnyPlasticLessCard"></param>
        void AddMyAccountOption(ICollection<ItemList> menu, bool hasAnyPlasticLessCard)
        {
            // Final sub-item order is My Profile, Change email, Password, Cancel account. For
            // example, a user with a virtual card and a password sees only My Profile and Change
            // password.
            ItemList option = new ItemList()
            {
                Text = Strings.MoreViewMyAccountSection,
                SubList = new List<ItemList>()
                {
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemMyProfile,
                        ImageName = "ic_next",
                        Command = new Command(async () => await NavigationService.PushAsync(nameof(ProfileViewModel)))
                    }
                },
            };

            AddChangeMainEmailItem(option, hasAnyPlasticLessCard);

            // HasPassword is read when the menu is built, so the label and the target page always
            // match. They do not change until the page is pushed again. For example, false shows
            // the set-password text and pushes SetPasswordViewModel.
            string text = SessionService.User.HasPassword ? Strings.MyAccountChangePassword : Strings.MyAccountSetPassword;
            string passwordNavView = SessionService.User.HasPassword ? nameof(ChangePasswordViewModel) : nameof(SetPasswordViewModel);
            ItemList passwordItem = new ItemList()
            {
                Text = text,
                ImageName = "ic_next",
                Command = new Command(async () => await NavigationService.PushAsync(passwordNavView))
            };

            option.SubList.Add(passwordItem);

            AddCancelAccountItem(option, hasAnyPlasticLessCard);

            // The section title is used both as the row text and as option.Text, which the pushed
            // MenuViewModel receives.
            AddSection(menu, "ic_user", Strings.MoreViewMyAccountSection, option);
        }

        /// <summary>
        /// Adds <see cref="ItemList"/> list as Legal option.
        /// </summary>
        /// <param name="menu">The target list.</param>
        void AddLegalOption(ICollection<ItemList> menu)
        {
            ItemList option = new ItemList()
            {
                Text = Strings.MoreViewLegalSection,
                SubList = new List<ItemList>()
                {
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemLegalReference,
                        ImageName = "ic_next",
                        Command = new Command(async () => await UrlService.OpenUrlAsync(EnvironmentService.LegalReference))
                    },
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemNoticeOfPrivacy,
                        ImageName = "ic_next",
                        Command = new Command(async () => await UrlService.OpenUrlAsync(EnvironmentService.NoticeOfPrivacy))
                    },
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemTermsAndConditions,
                        ImageName = "ic_next",
                        Command = new Command(async () => await UrlService.OpenUrlAsync(EnvironmentService.TermsAndConditions))
                    }
                }
            };

            AddSection(menu, "ic_hammer", Strings.MoreViewLegalSection, option);
        }

        /// <summary>
        /// Adds <see cref="ItemList"/> list as Help option.
        /// </summary>
        /// <param name="menu">The target list.</param>
        void AddHelpOption(ICollection<ItemList> menu)
        {
            ItemList option = new ItemList()
            {
                Text = Strings.MoreViewHelpSection,
                SubList = new List<ItemList>()
                {
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemTutorial,
                        ImageName = "ic_next",
                        Command = new Command(async () =>
                        {
                            AnalyticsService.TutorialButtonTapped();
                            await NavigationService.PushAsync(nameof(TutorialViewModel));
                        })
                    },
                    new ItemList()
                    {
                        Text = Strings.MoreViewItemHelpCenter,
                        ImageName = "ic_next",
                        Command = new Command(() =>
                        {
                            AnalyticsService.IntercomHelpTapped();
                            // This command is synchronous, unlike the others, and shows the
                            // Intercom messenger directly instead of navigating.
                            IntercomService.DisplayMessenger();
                        })
                    }
                }
            };

            AddSection(menu, "ic_help", Strings.MoreViewHelpSection, option);
        }

        /// <summary>
        /// Add section to menu.
        /// </summary>
        /// <param name="menu">Menu to add the new section</param>
        /// <param name="icon">Section icon</param>
        /// <param name="text">Section text</param>
        /// <param name="item">Section item list</param>
        void AddSection(ICollection<ItemList> menu, string icon, string text, ItemList item)
        {
            // MenuViewModel pops itself if the item is null, runs item.Command if set, then shows
            // the item. Section options set no Command, so the submenu is simply displayed.
            var menuItem = new ItemList()
            {
                ImageName = icon,
                Text = text,
                Command = new Command(async () => await NavigationService.PushAsync(nameof(MenuViewModel), MenuViewModel.PARAM_OPTIONS, item))
            };

            menu.Add(menuItem);
        }

        /// <summary>
        /// When the view is appearing.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // After rating in RateAppViewModel and popping back, this removes the row without
            // rebuilding the whole menu.
            if (SessionService.CurrentVersionIsRated)
                View.RemoveOptionList(rateAppItemList);
        }

        /// <summary>
        /// Asks for confirmation to close the current session.
        /// </summary>
        /// <returns>The task result.</returns>
        public static async Task CloseSessionAsync()
        {
            // Nothing happens if the user declines. On confirm, the session and the Intercom
            // identity are cleared before the navigation root is replaced with LauncherViewModel.
            if (await HudService.ShowQuestionAsync(Strings.LogOutQuestion))
            {
                AnalyticsService.LogoutPopUpConfirmButtonTapEvent();
                SessionService.CloseSession();
                IntercomService.Logout();
                await NavigationService.SetRootAsync(nameof(LauncherViewModel));
            }
        }

        /// <summary>
        /// Adds <see cref="ItemList"/> as Change main email option.
        /// This option is only added when user doesn't have any plasticless card.
        /// </summary>
        /// <param name="itemList">The target list.</param>
        static void AddChangeMainEmailItem(ItemList itemList, bool hasAnyPlasticLessCard)
        {
            // Returning early keeps the account section to profile and password when the user has
            // a plasticless card.
            if (hasAnyPlasticLessCard)
                return;

            itemList.SubList.Add(new ItemList()
            {
                Text = Strings.MyAccountChangeEmailMenuItem,
                ImageName = "ic_next",
                Command = new Command(async () => await NavigateToChangeMainEmailAsync())
            });
        }

        /// <summary>
        /// Adds <see cref="ItemList"/> as Cancel account option.
        /// This option is only added when user doesn't have any plasticless card.
        /// </summary>
        /// <param name="itemList">The target list.</param>
        static void AddCancelAccountItem(ItemList itemList, bool hasAnyPlasticLessCard)
        {
            // Same guard as AddChangeMainEmailItem, so both rows appear or disappear together.
            if (hasAnyPlasticLessCard)
                return;

            itemList.SubList.Add(new ItemList()
            {
                Text = Strings.MyAccountCancelAccountMenuItem,
                ImageName = "ic_next",
                Command = new Command(async () => await GoToCancelAccountAsync())
            });
        }

        internal static async Task NavigateToChangeMainEmailAsync()
        {
            // The code-type parameter tells the pushed flow to start at the first step of the
            // main-email change.
            var parameters = new Dictionary<ushort, object>()
            {
                { ConfirmAccountEmailViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.ChangeMainMailStepOne },
            };
            await NavigationService.PushAsync(nameof(ChangeMainEmailViewModel), parameters);
        }

        internal static async Task GoToCancelAccountAsync()
        {
            // The continue button, labelled with the OK text, logs the cancel-popup event and just
            // pops the alert. The cancel-slot button is the one that pushes
            // CancelAccountViewModel.
            var customAlertParameters = new Dictionary<ushort, object>()
            {
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_cancel_account" },
                { AlertViewModel.PARAM_TITLE, Strings.CancelAccountAlertTitle },
                { AlertViewModel.PARAM_MESSAGE, Strings.CancelAccountAlertSubtitle },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.CancelAccountAlertOkButton },
                {
                    AlertViewModel.PARAM_CONTINUE_FUNC,
                    new Func<Task>(async () =>
                    {
                        AnalyticsService.CancelAccountPopUpCancelButtonTapEvent();
                        await NavigationService.PopAsync();
                    })
                },
                { AlertViewModel.PARAM_CANCEL_TEXT, Strings.CancelAccountAlertCancelButton },
                {
                    AlertViewModel.PARAM_CANCEL_FUNC,
                    new Func<Task>(async () => await NavigationService.PushAsync(nameof(CancelAccountViewModel)))
                },
            };

            // The alert is pushed as a page, and its two callbacks run on button taps after this
            // method has returned.
            await NavigationService.PushAsync(nameof(AlertViewModel), customAlertParameters);
        }
    }
}
