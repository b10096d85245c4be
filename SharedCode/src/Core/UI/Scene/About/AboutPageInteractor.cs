using System;
using System.Collections.Generic;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Messages;
using Core.Utility.Properties;
using SharedCore.UI.Scene.About;
using Xamarin.Forms;

namespace Core.UI.Scene.About
{
    /// <summary>
    /// Interactor of the About screen: version and legal texts, and the hidden maintenance menu
    /// (opened by a double tap on the version) for support staff.
    /// </summary>
    public class AboutPageInteractor : AboutPageBusinessLogic, AboutPageDataStore
    {
        /// <summary>
        /// The environments the maintenance menu can switch to.
        /// </summary>
        private static readonly string[] Environments = { "Production", "T", "D", "Local" };

        private const string LocalHost = "127.0.0.1";

        public AboutPageDisplayLogic Presenter { get; set; }
        public AboutPageRoutingLogic Router { get; set; }

        public void Setup()
        {
            if (Presenter == null)
            {
                return;
            }
            Presenter.DisplayTitle(StringService.GetLocalizedString("all_about"), true);
            Presenter.Fields = new AboutPageFields
            {
                LogoImageSource = ImageSource.FromFile("about_logo.png"),
                DescriptionText = AppName.GetAppName(),
                AppVersionTitle = StringService.GetLocalizedString("about_app_version"),
                AppVersionDescription = ServiceLocator.GetService<IAppInfo>()?.AppVersion,
                CopyRightText = string.Format(StringService.GetLocalizedString("about_copyright"), DateTime.Now.Year)
            };
        }

        /// <summary>
        /// Offers the maintenance actions as a menu; the current environment is named in its title.
        /// </summary>
        public void ShowMaintenanceDialog()
        {
            var menuItems = new List<ImageMenuItem>();
            foreach (var environment in Environments)
            {
                var target = environment;
                menuItems.Add(new ImageMenuItem
                {
                    Title = string.Format(StringService.GetLocalizedString("about_switch_environment"), target),
                    Command = new Command(() => RestartAppWithEnvironment(target))
                });
            }
            menuItems.Add(new ImageMenuItem
            {
                Title = StringService.GetLocalizedString("transfer_projects_text"),
                Command = new Command(Migrate)
            });
            menuItems.Add(new ImageMenuItem
            {
                Title = StringService.GetLocalizedString("about_reset_transfer"),
                Command = new Command(ResetTransfer)
            });
            menuItems.Add(new ImageMenuItem
            {
                Title = StringService.GetLocalizedString("about_database_usage"),
                Command = new Command(() => ServiceLocator.GetService<Core.Utility.Services.INavigationService>().NavigateAsync("DBUsagePage"))
            });
            menuItems.Add(new ImageMenuItem
            {
                Title = StringService.GetLocalizedString("about_throw_exception"),
                Command = new Command(ThrowException)
            });

            MessagingCenter.Send<object, Message>(this, Message.KeyMessage, new Message
            {
                Type = MessageType.Menu,
                Title = string.Format(StringService.GetLocalizedString("about_maintenance_title"), AppProperties.Instance().Environment),
                MenuItems = menuItems
            });
        }

        public void DisplayLegalInfo()
        {
            Router?.RouteToTermAndConditions();
        }

        public void DisplayPrivacyPolicy()
        {
            Router?.RouteToPrivacyPolicy();
        }

        public void Migrate()
        {
            Router?.RouteToMigration();
        }

        /// <summary>
        /// Stores the environment and starts the app again from the splash screen, which rebuilds
        /// the cloud clients for that environment's server and reads its settings. The local
        /// server is this device's own (127.0.0.1) until another host is stored.
        /// </summary>
        public void RestartAppWithEnvironment(string environment)
        {
            if (string.IsNullOrEmpty(environment) || environment == AppProperties.Instance().Environment)
            {
                return;
            }
            AppProperties.Instance().Environment = environment;
            if (environment == "Local" && string.IsNullOrEmpty(AppProperties.Instance().LocalApiBaseUrl))
            {
                AppProperties.Instance().LocalApiBaseUrl = LocalHost;
            }
            Router?.RouteToSplashScreen();
        }

        /// <summary>
        /// Forgets that this login's projects were transferred, so the transfer is offered again.
        /// </summary>
        public void ResetTransfer()
        {
            AppProperties.Instance().IsLoginTransferred = false;
            Presenter?.DisplaySuccess(StringService.GetLocalizedString("about_reset_transfer_done"));
        }

        /// <summary>
        /// Raises a test error through the crash reporting.
        /// </summary>
        public void ThrowException()
        {
            DiagnosticTool.TrackError(new InvalidOperationException("Test exception from the About screen."));
            Presenter?.DisplayFailure(StringService.GetLocalizedString("about_throw_exception"));
        }
    }
}
