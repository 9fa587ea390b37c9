namespace BrataRen.Framework.Services.ABTest
{
	public static class ABTestServiceConsts
	{
		public static class Config
		{
			public const bool FORCE_DISABLE = false;
			
			public const int CALL_REGISTER_TIME_RATE_LIMIT_SECONDS = 43200;
			
			/// <summary>
			/// The test implementation policy set in the context (ctx/abservice, testimplementationpolicy); STRICT if none.
			/// </summary>
			public static EnumTestImplPolicy TEST_IMPLEMENTATION_POLICY
			{
				get
				{
					object policy = Context.Context.GetInstance().GetData("ctx/abservice", "testimplementationpolicy");
					return policy is EnumTestImplPolicy ? (EnumTestImplPolicy)policy : EnumTestImplPolicy.STRICT;
				}
			}
		}
	}
}
