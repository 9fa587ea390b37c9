namespace BrataRen.Framework.Services.SQLite {
	public interface ISelectFields<T> {
		ISelectFields<T> Field(string fieldName, string fieldAlias = null);
		T End();
	}
}
