namespace BrataRen.Framework.Services.SQLite {
	public interface ICombineSelect<T> {
		T End();
	}
}
