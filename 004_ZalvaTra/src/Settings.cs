using System.Configuration;

namespace ZalvaTra
{
	/// <summary>
	/// The user's settings: the last connection that worked. Defaults come from the program's
	/// configuration file; Save keeps the user's value for the next start.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string ConnectionString
		{
			get { return (string)this["ConnectionString"]; }
			set { this["ConnectionString"] = value; }
		}
	}
}
