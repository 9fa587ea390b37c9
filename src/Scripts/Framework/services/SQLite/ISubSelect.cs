namespace BrataRen.Framework.Services.SQLite {
	public interface ISubSelect<T> {
		T End();
	}
}
