namespace BrataRen.Framework.Services.SQLite {
	public interface ISelectOrderBy<T> {
		ISelectOrderBy<T> Field(string fieldName, OrderType orderType);
		T End();
	}
}
