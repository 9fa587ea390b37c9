namespace BrataRen.Framework.Services.SQLite {
	public enum SqliteFieldType {
		Undefined,
		String,
		Int,
		Float
	}
}
