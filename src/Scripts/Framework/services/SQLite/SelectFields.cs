namespace BrataRen.Framework.Services.SQLite {
	// adds fields to the SELECT list of the parent query
	public class SelectFields<T> : ISelectFields<T> {
		private T _parent;

		public SelectFields(T parent) {
			_parent = parent;
		}

		public ISelectFields<T> Field(string fieldName, string fieldAlias = null) {
			((SqliteQueryBuilder)(object)_parent).Fields(Helper.ApplyFieldAlias(fieldName, fieldAlias));
			return this;
		}

		public T End() {
			return _parent;
		}
	}
}
