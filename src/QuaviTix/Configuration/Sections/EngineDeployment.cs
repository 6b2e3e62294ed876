/*
 * Engine deployment settings: public fields and properties with description attributes, whose
 * initializers supply the defaults. DefaultLanguage is also exposed read-only through
 * ILocalizeConfig.
 */
using QuaviTix.Attributes;
using QuaviTix.Settings;
using Lanvania.Data.Runtime;
using RunningState = ValneRex.Enum.RunningState;

namespace QuaviTix.Configuration.Sections
{
	/// <summary>
	/// Applied without a target argument, so TargetTypeOrNamespace stays null.
	/// </summary>
	[IgnoreForSharedCodeValidation]
	[Setting]
	public class EngineDeployment : ILocalizeConfig
	{
		/// <summary>
		/// Readonly and initialized to true, and the getter returns only this field, so
		/// AltLicenseCount reads true whatever is assigned.
		/// </summary>
		private readonly bool _altLicenseCount = true;

		[Debug]
		[Description("Assign student licenses on first use of the product instead of counting every student in a group.")]
		public bool AltLicenseCount
		{
			get
			{
				return _altLicenseCount;
			}
			set
			{
				if (value)
				{
					// Student license count can only be done through the new WLM so currently unavailable via the dashboard
				}
			}
		}

		[Description("Default language for Brightpath Reader.")]
		public WrittenLanguage DefaultLanguage = WrittenLanguage.English;

		/// <summary>
		/// Explicit interface member that returns the public field, so callers typed as
		/// ILocalizeConfig see any change made to DefaultLanguage.
		/// </summary>
		WrittenLanguage ILocalizeConfig.DefaultLanguage
		{
			get { return DefaultLanguage; }
		}

		/// <summary>
		/// Defaults to false, so test mode stays off unless configured.
		/// </summary>
		[Description("Disables dongle checking.  Sets number of licenses to 1.")]
		public bool Testmode = false;
			//shared between server and client


		[Description("A site is either ESL (English as a Second Language) or EFL (English as a Foreign Language). The default is ESL.")]
		public bool ESLSite = true;
			//shared between server and client



		[Description("Should the engine respond to out-of-date clients with a client update?")]
		public bool ServeClientUpdates = true;

		/// <summary>
		/// The safest role, Disabled, is the default.
		/// </summary>
		[Description("What role should newly created accounts have ('Disabled' is highly recommended).  Has no effect if Manager.Features.AllowCreateAccount is false.")]
		public UserType DefaultRole = UserType.Disabled;

		[Description("The URL to search for media when not available on the engine.")]
		public string CdnUrl = "http://media.cdn.example/media";
			//shared between server and client

		[Description("The current state of the engine. If the engine is in Running, Not running, Initializing, Initializing Database or Starting state.")]
		public RunningState EngineRunningState = RunningState.NotRunning;

		/// <summary>
		/// Defaults to true, so student login is on unless configured otherwise.
		/// </summary>
		[Description("Student Login settings for new Clients. Clients like Unity can get this Configuration setting to check if student login has to be turned on.")]
		public bool SiteStudentLogin = true;
	}
}
