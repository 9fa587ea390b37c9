using System;

namespace BrataRen.Framework.Services.SQLite {
	// receives the text of a finished sub-select
	public interface ISubSelectDelegate {
		void ApplySubSelect(Type builderType, string expression);
	}
}
