/*
 * On the kill hook, sets the current application's channels inactive, skipping this when no
 * application is returned.
 */
namespace DALLEVIK.SCL
{
	public sealed class NETLicense : SCLLicenseManager.SCLLicense
	{
		public NETLicense()
		{
		}

		public override sealed void killMyApp()
		{
			DALLEVIKApplication theApplication = DALLEVIKApplicationBuilder.getAppl();
			if (theApplication != null)
				theApplication.SetAllChannelsInactive();
		}
	}
}
