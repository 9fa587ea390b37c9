namespace BrataRen.Framework.Services.SQLite {
	public interface ISelectGroupBy<T> {
		ISelectGroupBy<T> Field(string fieldName);
		T End();
	}
}
