using System.Collections.Generic;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// The A/B test service's own persisted state.
	/// </summary>
	public class ABTestConfigData
	{
		public int LastRegisterCalledTimestamp;
		
		public List<string> ForcedExitButNotNotifiedTestKeyList;
	}
}
