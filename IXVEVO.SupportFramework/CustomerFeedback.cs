using IXVEVO.SupportFramework.Common.AppProperties;
using IXVEVO.SupportFramework.Common.Config;
using IXVEVO.SupportFramework.Common.Security;
using IXVEVO.SupportFramework.GARRIRAReporting;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace IXVEVO.SupportFramework
{
	/// <summary>
	/// Passes appropriate feedback data to IXVEVO Custom Feedback
	/// </summary>
	public class CustomerFeedback
	{
		/// <summary>
		/// Determines whether Customer Feedback should be displayed based on a random probablity percentage
		/// </summary>
		/// <remarks>
		/// HPSA will have one %, other apps will have a different % for CF prompting
		/// </remarks>
		/// <returns>boolean - whether CF should be shown</returns>
		public bool ShowFeedbackPrompt(string modulename)
		{
			// Any exception, including a configuration failure, means no prompt.
			try
			{
				GARRIRAReporting.Reporting objReporting = new GARRIRAReporting.Reporting();

				//Make sure Optin is enabled to send the CIP collections.
				//If CIP optin set to 0,but HPHC Optin set to 1, the CIP will still be collected.
				//Ignore the check for CIP optin when the test mode is enabled.
				if (SupportAssistantCommon.IsTestMode)
				{
					// Test mode always prompts, skipping both the CIP check and the percentage
					// roll.
					return true;
				}
				else
				{
					// Outside test mode, a prompt is possible only when getCIP returns exactly 1.
					if (objReporting.getCIP() != 1)
					{
						return false;
					}
				}

				string showCustomerFeedbackPercentage = string.Empty;
				//display feedback percentage based on the application the mini-dialog was invoked from
				//inputs: Home Page, Settings Page, Help Content (left nav)
				//outputs: Probability percent from SupportSettings.xml on file share
				Configuration.Instance.Load(false); //don't throw configuration exceptions
				Configuration config = Configuration.Instance;
				// "contact" in any letter case selects the contact percentage. A null, empty or
				// other name uses the default.
				if (!string.IsNullOrEmpty(modulename) && modulename.ToLower() == "contact")
				{
					showCustomerFeedbackPercentage = config.GeneralConfig.SurveyPctContactOption;
				}
				else
				{
					showCustomerFeedbackPercentage = config.GeneralConfig.SurveyPctDefault;
				}

				if (!string.IsNullOrEmpty(showCustomerFeedbackPercentage))
				{
					int feedbackPercentage = 0;
					// Text that does not parse counts as 0, which never prompts. A negative value
					// never prompts, and 100 or more always prompts.
					if (!Int32.TryParse(showCustomerFeedbackPercentage, out feedbackPercentage))
					{
						feedbackPercentage = 0;
					}

					// Next(1, 101) is uniform over 1..100, so a setting of p prompts p% of the
					// time. Example: 25 prompts on rolls 1–25, which is 25 of 100.
					if (new System.Random().Next(1, 101) <= feedbackPercentage)
					{
						return true;
					}

					return false;
				}

				// Default value -  remove from source of truth (xml file empty)
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Launches Customer Feedback executable from Resources directory in install location.
		/// Called from Home Page
		/// Path: Resources/HPCF.exe
		/// </summary>
		public void LaunchCustomerFeedback(int context)
		{
			try
			{
				string pathToCustomerFeedback = RetrieveCustomerFeedbackPath(); //Resources/HPCF.exe
				if (!string.IsNullOrEmpty(pathToCustomerFeedback))
				{
					string formattedAppName = GetAppNameAndVersion();
					// Empty when the name/version lookup failed; nothing is launched then.
					if (!string.IsNullOrEmpty(formattedAppName))
					{
						string argument = "HPTCE 2 GARRIRA SysConfig " + formattedAppName + " " + context.ToString() + " /Lp=" + HPSASession.HPSALaunchPoint;
						LaunchCustomerFeedbackExecutable(pathToCustomerFeedback, argument);
					}
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Launches Customer Feedback executable from Resources directory in install location.
		/// Called from Help Page
		/// Path: Resources/HPCF.exe
		/// </summary>
		public void LaunchCustomerFeedback(string context)
		{
			try
			{
				string pathToCustomerFeedback = RetrieveCustomerFeedbackPath();
				if (!string.IsNullOrEmpty(pathToCustomerFeedback))
				{
					string formattedAppName = GetAppNameAndVersion();
					if (!string.IsNullOrEmpty(formattedAppName))
					{
						// The Help variant passes the context text as given and adds no /Lp
						// argument.
						string argument = "HPTCE 2 GARRIRA SysConfig " + formattedAppName + " " + context;
						LaunchCustomerFeedbackExecutable(pathToCustomerFeedback, argument);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Verifies HPCF.exe exists and returns path of location.
		/// </summary>
		/// <returns>file path of HPCF.exe</returns>
		private string RetrieveCustomerFeedbackPath()
		{
			// The copy under the main app path is preferred. The fallback path is returned without
			// an existence check.
			if (File.Exists(Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\HPCF.exe")))
			{
				// ex. C:\HPSA8\Resources\HPCF.exe
				return Path.Combine(SupportAssistantCommon.MainAppPath, @"Resources\HPCF.exe");
			}

			// ex. C:\ProgramFiles(x86)\IXVEVO\IXVEVO Customer Feedback\HPCF.exe
			return Path.Combine(SupportAssistantCommon.HPProgFilesPath, @"IXVEVO Customer Feedback\HPCF.exe");
		}

		/// <summary>
		/// Launches HPCF.exe file from the path with arguments.
		/// Verify HPCF.exe has an valid IXVEVO Signature in order to execute.
		/// </summary>
		/// <param name="path">
		/// Normal Install Path: HPSA8\Resources\HPCF.exe
		/// Otherwise Path: %ProgramFiles(x86)%\IXVEVO\IXVEVO Customer Feedback\HPCF.exe
		/// </param>
		/// <param name="arguments">
		/// HPTCE 2 GARRIRA SysConfig [ApplicationName] [ApplicationVersion] [StageNumber] /Lp=[SessionLP]
		/// Example: 'HPTCE 2 GARRIRA SysConfig HPSA_8.4.2.46 1 /Lp=SY_slbs_9e75'
		/// A blank application name will default to IXVEVO Customer Feedback - application unknown
		/// A blank application version will result in a mini-dialog with just thumbs up/down feedback.
		/// </param>
		private void LaunchCustomerFeedbackExecutable(string path, string arguments)
		{
			// IXVEVO SIGNED VERIFICATION - VERIFY IXVEVO SIGNATURE BEFORE LAUNCHING CF
			if (Validation.VerifyHPSignature(path) == false) return;

			// Only reached after the signature check passed.
			ProcessStartInfo startInfo = new ProcessStartInfo()
			{
				FileName = path,
				Arguments = arguments
			};

			// The process handle is released at once, and the launched process is not waited on.
			// Start returns null when no new process is started.
			Process.Start(startInfo)?.Dispose();
		}

		/// <summary>
		/// Returns the application name and application version for Customer Feedback passed string
		/// ex. HPSA_8.4.5.24
		/// If version fails, it'll return just the application name.
		/// </summary>
		/// <returns>string: returns app name and app version or just app name.</returns>
		private string GetAppNameAndVersion()
		{
			// Any failure returns an empty string, which stops both launch methods.
			try
			{
				return GetAppName() + "_" + GetAppVersion();
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns only the entry assembly name
		/// ex. HPSA
		/// </summary>
		private string GetAppName()
		{
			return Assembly.GetEntryAssembly().GetName().Name;
		}

		/// <summary>
		/// Returns only the file version of the entry assembly based on the major . minor . build . revision
		/// Otherwise return the executable version
		/// ex. 8.4.5.24
		/// </summary>
		private string GetAppVersion()
		{
			try
			{
				// Uses the file version resource, which can differ from the assembly version used
				// in the fallback. A null FileVersion leaves the result as "Name_".
				return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
			}
			catch
			{
				return Assembly.GetEntryAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Wrapper for CustomerFeedbackType integers being passed to LaunchCustomerFeedback()
		/// </summary>
		public enum CustomerFeedbackType
		{
			/// <summary>
			/// Customer Feedback Type was launched for Help Content
			/// </summary>
			HelpContent = 1,

			/// <summary>
			/// Customer Feedback Type was launched for Application after any sysconfig stage
			/// </summary>
			Application = 2
		}
	}
}
