namespace BrataRen.Framework.Services.SQLite {
	// adds fields to the ORDER BY clause of the parent query
	public class SelectOrderBy<T> : ISelectOrderBy<T> {
		private T _parent;

		public SelectOrderBy(T parent) {
			_parent = parent;
		}

		public ISelectOrderBy<T> Field(string fieldName, OrderType orderType) {
			((SqliteQueryBuilder)(object)_parent).OrderBy(fieldName, orderType);
			return this;
		}

		public T End() {
			return _parent;
		}
	}
}
