namespace BrataRen.Framework.Services.SQLite {
	public interface IConditionalExprScope<T> {
		IConditionalExprScope<T> And(string expression);
		T End();
	}
}
