namespace BrataRen.Framework.Services.SQLite {
	// a join of the parent query that waits for its ON expression
	public class JoinOrSubQueryExprScope<T> : IJoinOrSubQueryExprScope<T> {
		private T _parent;
		private string _keyword;
		private string _tableName;
		private string _asAlias;

		public JoinOrSubQueryExprScope(T parent, string keyword, string tableName, string asAlias) {
			_parent = parent;
			_keyword = keyword;
			_tableName = tableName;
			_asAlias = asAlias;
		}

		public T On(string expression) {
			((SqliteQueryBuilder)(object)_parent).Join(_keyword, _tableName, _asAlias, expression);
			return _parent;
		}
	}
}
