namespace BrataRen.Framework.Services.SQLite {
	public enum SqliteOrderType {
		Ascending,
		Descending
	}
}
