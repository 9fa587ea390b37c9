using System.Collections.Generic;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
	/// <summary>
	/// The user's A/B tests: the current one and those left before.
	/// </summary>
	public class ABTestUserData
	{
		public ABTestInstanceData currentInstance;
		
		public List<ABTestInstanceHistoryData> historyData;
	}
}
