namespace BrataRen.Framework.Services.SQLite {
	// adds conditions to the HAVING clause of the parent query
	public class HavingExprScope<T> : IHavingExprScope<T> {
		private T _parent;

		public HavingExprScope(T parent) {
			_parent = parent;
		}

		public IHavingExprScope<T> And(string expression) {
			((SqliteQueryBuilder)(object)_parent).Having(expression);
			return this;
		}

		public T End() {
			return _parent;
		}
	}
}
