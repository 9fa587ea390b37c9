namespace BrataRen.Framework.Services.SQLite {
	// adds conditions to the WHERE clause of the parent query
	public class ConditionalExprScope<T> : IConditionalExprScope<T> {
		private T _parent;

		public ConditionalExprScope(T parent) {
			_parent = parent;
		}

		public IConditionalExprScope<T> And(string expression) {
			((SqliteQueryBuilder)(object)_parent).Where(expression);
			return this;
		}

		public T End() {
			return _parent;
		}
	}
}
