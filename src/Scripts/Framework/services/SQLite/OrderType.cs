namespace BrataRen.Framework.Services.SQLite {
	// the sort direction, written as is in ORDER BY
	public enum OrderType {
		ASC,
		DESC
	}
}
