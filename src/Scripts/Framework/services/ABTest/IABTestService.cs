using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Analytics
{
	/// <summary>
	/// A/B tests: the test this user is registered in, and whether the boot flow has loaded it.
	/// </summary>
	public interface IABTestService
	{
		ABTestInstanceData GetRegisteredTest();
		
		bool IsInABTest();
		
		bool IsABTestLoaded();
		
		bool IsABTestLoading();
	}
}
