/*
 * Handles import and invitation URIs stored in GlobalValues and builds share texts for projects
 * and mixes. ImportAsync reads the URI host to choose a project or mix import and the path as the
 * share code, then clears the URI. The Export overloads ask for confirmation when the item is not
 * yet synced, then call ShareProject or ShareMix, which fill localized templates and pass the text
 * to ShareUtility.
 */
using System;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.DialogUtil;
using Core.Utility.Extentions;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;
using ServiceLocator = Core.Utility.ServiceLocator;

namespace Core.UI.Utility
{
	public static class ShareHelper
	{
		public static async Task ImportAsync()
		{
            if (GlobalValues.ImportUri == null)
				return;
            
            var uri = GlobalValues.ImportUri;
            var account = Account.Current;
            
            // Without share rights the method returns before the clear at the end, so the import
            // URI stays in place.
            if (account == null || !account.ShareGranted)
            {
                DialogUtil.Dialog.ShowErrorShort(StringService.GetLocalizedString("loggedin_import_fail"));
                return;
            }

			var scheme = uri.Scheme;
            var host = uri.Host;
            // Slashes are stripped from the path to get the code. Example: host "share" with path
            // "/AB12" imports project code "AB12".
            var code = uri.LocalPath.Replace("/", "");

            // Any other host imports nothing, but the URI is still cleared.
            if (host.Equals("share"))
            {
				await ImportTaskManager.ImportProject(code);
            }
            else if (host.Equals("share_mix"))
            {
				if (await ImportTaskManager.ImportMix(code))
				{
					DialogUtil.Dialog.ShowSuccessLong(StringService.GetLocalizedString("all_import_success"));
				}
				else
				{
					DialogUtil.Dialog.ShowErrorLong(StringService.GetLocalizedString("all_import_fail"));
				}
            }
        
            GlobalValues.ImportUri = null;
		}

		public static void ValidateInviteAsync()
		{
			if (GlobalValues.InvitationUri == null)
				return;

			var uri = GlobalValues.InvitationUri;

            var scheme = uri.Scheme;
            var host = uri.Host;
			// ReSharper disable once UnusedVariable
			var code = uri.LocalPath.Replace("/", "");

			// Only "valid-invite" shows a message; the URI is cleared either way.
			if (host.Equals("valid-invite"))
			{
				DialogUtil.Dialog.ShowSuccessLong(StringService.GetLocalizedString("register_account_invite_success"));
			}

			GlobalValues.InvitationUri = null;
		}

		/// <summary>
		/// An unsynced project is shared only after the user confirms; a synced one is shared
		/// directly.
		/// </summary>
		public static async Task Export(Project project)
		{
			var UUID = project.UUID;
			if (!await ValidationTaskManager.ISProjectSynced(UUID))
			{
				if (await DialogUtil.Dialog.ConfirmAsync("", StringService.GetLocalizedString("all_project_sync_confirmation"), StringService.GetLocalizedString("side_bar_continue"), StringService.GetLocalizedString("all_cancel_uppercase")))
				{
					ShareProject(project, UUID);
				}
			}
			else
			{
				ShareProject(project, UUID);
			}
		}

		public static async Task Export(ConcreteMix mix)
		{
			var UUID = mix.UUID;
			if (!await ValidationTaskManager.ISMixSynced(UUID))
			{
				if (await DialogUtil.Dialog.ConfirmAsync("", StringService.GetLocalizedString("all_mix_sync_confirmation"), StringService.GetLocalizedString("side_bar_continue"), StringService.GetLocalizedString("all_cancel_uppercase")))
				{
					ShareMix(mix, UUID);
				}
			}
			else
			{
				ShareMix(mix, UUID);
			}
		}

		/// <summary>
		/// Declared async void, so the caller does not wait for the share to finish. The templates
		/// hold literal backslash-n pairs, which the Replace call turns into real line breaks.
		/// </summary>
		public static async void ShareMix(ConcreteMix mix, string UUID)
		{
			var title = string.Format(StringService.GetLocalizedString("email_template_subject_share"), GetAppName(), mix.Name);
			var shareContent1 = string.Format(StringService.GetLocalizedString("email_template_content_part1_share_mix"), mix.Name);
			var shareContent2 = string.Format(StringService.GetLocalizedString("email_template_content_part2_share_mix"), DateTimeTool.GetTimeDifferenceString(mix.EditedAt), mix.Name);
			var shareContent3 = string.Format(StringService.GetLocalizedString("email_template_content_part3_share_mix"), PropertyGenerator.GetShareMixURL(UUID), "https://itunes.apple.com/ca/app/id1109061628?mt=8", "https://play.google.com/store/apps/details?id=com.lannelor.smartrock2");

			await ShareUtility.ShareAsync($"{shareContent1}{shareContent2}{shareContent3}".Replace(@"\n", Environment.NewLine), title);
		}

		public static async void ShareProject(Project project, string UUID)
		{
			var title = string.Format(StringService.GetLocalizedString("email_template_subject_share"), GetAppName(), project.Name);
			var shareContent1 = string.Format(StringService.GetLocalizedString("email_template_content_part1_share_project"), project.Name);
			// A missing update time or address is shown as "--".
			var shareContent2 = string.Format(StringService.GetLocalizedString("email_template_content_part2_share_project"), string.IsNullOrEmpty(project.LastUpdateString) ? "--" : project.LastUpdateString, string.IsNullOrEmpty(project.LocationAddress) ? "--" : project.LocationAddress, project.Name);

			string shareContent3 = "";
			string appStoreLink = "";
			string androidAppLink = "";
			
			// Each listed app type picks its own closing template and store links; any other type
			// leaves the template empty, so the closing part comes out empty.
			switch (GlobalValues.App)
			{
				case AppType.SmartRock:
					shareContent3 = StringService.GetLocalizedString("email_template_content_part3_share_project");
					appStoreLink = "https://itunes.apple.com/ca/app/id1109061628?mt=8";
					androidAppLink = "https://play.google.com/store/apps/details?id=com.lannelor.smartrock2";
					break;
				case AppType.SmartConcrete:
					shareContent3 = StringService.GetLocalizedString("email_template_content_part3_share_project");
					appStoreLink ="https://itunes.apple.com/ca/app/id1160840607?mt=8";
					androidAppLink = "https://play.google.com/store/apps/details?id=com.lannelor.smartconcrete";
					break;
				case AppType.EvraVel:
					shareContent3 = StringService.GetLocalizedString("evravel_email_template_content_part3_share_project");
					appStoreLink = "https://itunes.apple.com/ca/app/id1047314335?mt=8";
					androidAppLink = "https://play.google.com/store/apps/details?id=com.lannelor.evravel2";
					break;
			}
			
			// Despite its name, this holds the closing part of the text, with the app name, share
			// URL and store links filled in.
			var appName = string.Format(shareContent3, GetAppName(), PropertyGenerator.GetShareURL(UUID), appStoreLink, androidAppLink);

			await ShareUtility.ShareAsync($"{shareContent1}{shareContent2}{appName}".Replace(@"\n", Environment.NewLine), title);
		}

		/// <summary>
		/// Two app types use the generated name, the third gets a fixed string and any unlisted
		/// type gets an empty string.
		/// </summary>
		public static string GetAppName()
		{
			switch (GlobalValues.App)
			{
				case AppType.SmartRock:
					return PropertyGenerator.GetAppName();
				case AppType.EvraVel:
					return PropertyGenerator.GetAppName();
				case AppType.SmartConcrete:
					return  "SmartRock Plus";
				default:
					return "";
			}
		}
	}
}
