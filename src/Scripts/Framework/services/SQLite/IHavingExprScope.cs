namespace BrataRen.Framework.Services.SQLite {
	public interface IHavingExprScope<T> {
		IHavingExprScope<T> And(string expression);
		T End();
	}
}
