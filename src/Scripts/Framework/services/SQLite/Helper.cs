namespace BrataRen.Framework.Services.SQLite {
	public static class Helper {
		// "alias.field", or the field alone when there is no table alias
		public static string ApplyFieldAlias(string fieldName, string fieldAlias) {
			return string.IsNullOrEmpty(fieldAlias) ? fieldName : fieldAlias + "." + fieldName;
		}
	}
}
