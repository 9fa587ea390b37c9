namespace BrataRen.Framework.Services.SQLite {
	// adds fields to the GROUP BY clause of the parent query
	public class SelectGroupBy<T> : ISelectGroupBy<T> {
		private T _parent;

		public SelectGroupBy(T parent) {
			_parent = parent;
		}

		public ISelectGroupBy<T> Field(string fieldName) {
			((SqliteQueryBuilder)(object)_parent).GroupBy(fieldName);
			return this;
		}

		public T End() {
			return _parent;
		}
	}
}
