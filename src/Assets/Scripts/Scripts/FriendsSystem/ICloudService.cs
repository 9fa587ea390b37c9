using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	/// <summary>
	/// Cloud storage of the player's save data (the camp the friends visit).
	/// </summary>
	public interface ICloudService : global::BrataRen.Framework.Services.IService
	{
		Task<bool> Upload(Dictionary<string, string> data);
	}
}
