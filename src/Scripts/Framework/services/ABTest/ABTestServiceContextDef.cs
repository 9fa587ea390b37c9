namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// The context definition of the A/B test service (its context is "ctx/abservice").
	/// </summary>
	public class ABTestServiceContextDef
	{
	}
}
