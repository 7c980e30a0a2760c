namespace ZenbeRix
{
	/// <summary>
	/// The interface through which the scanning host calls CZenbeRix.
	/// </summary>
	public interface IOT4XDSFlexHelperInterface
	{
		void WriteLinkInfoInFailedJobs(string profile, string appName);
	}
}
