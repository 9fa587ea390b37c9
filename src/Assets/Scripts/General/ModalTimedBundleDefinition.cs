/*
 * Pairs a modal dialog definition with the bundle data it carries, read-only once constructed.
 */
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
	public class ModalTimedBundleDefinition : ModalDialogDefinition
	{
		public readonly BundleData bundleData;

		/// <summary>
		/// Every instance passes the same dialog name to the base; only the bundle data differs.
		/// </summary>
		public ModalTimedBundleDefinition(BundleData bundleData) : base("ModalDialog_TimedBundle")
		{
			this.bundleData = bundleData;
		}
	}

}
