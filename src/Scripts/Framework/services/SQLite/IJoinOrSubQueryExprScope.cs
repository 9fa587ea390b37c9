namespace BrataRen.Framework.Services.SQLite {
	public interface IJoinOrSubQueryExprScope<T> {
		T On(string expression);
	}
}
