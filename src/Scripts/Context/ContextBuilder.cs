/*
 * Fills the shared Context fluently: BeginContext creates the named context if absent, leaving an
 * existing one intact, and returns a data builder whose PutData and RemoveData write to it;
 * EndContext returns the outer builder to begin another context.
 */
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Context
{
	public class ContextBuilder
	{
		public ContextBuilder() { }

		public static ContextBuilder Create()
		{
			return new ContextBuilder();
		}

		public ContextDataBuilder BeginContext(string contextName)
		{
			var context = Context.GetInstance ();
			context.CreateContext (contextName);

			return new ContextDataBuilder (this, contextName, context);
		}
	}

	public class ContextDataBuilder
	{
		private ContextBuilder contextBuilder;
		private Context context;
		private string contextName;

		public ContextDataBuilder(ContextBuilder contextBuilder, string contextName, Context context)
		{
			this.contextBuilder = contextBuilder;
			this.contextName = contextName;
			this.context = context;
		}

		public ContextDataBuilder PutData(string dataKey, object data, bool updateIfExists=false)
		{
			// The success result is discarded, so a write to an uncreated context fails silently.
			this.context.PutData (contextName, dataKey, data, updateIfExists);
			return this;
		}

		public ContextDataBuilder RemoveData(string dataKey)
		{
			this.context.RemoveData (contextName, dataKey);
			return this;
		}

		public ContextBuilder EndContext()
		{
			return contextBuilder;
		}
	}
}
