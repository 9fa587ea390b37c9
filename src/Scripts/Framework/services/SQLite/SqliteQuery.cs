/*
 * Builds a SELECT * statement for one table from serializable settings, with the condition text
 * inserted verbatim. Example: table items, condition x > 1, order field name Descending and limit
 * 10 give SELECT * FROM items WHERE x > 1 ORDER BY name DESC LIMIT 10; an empty condition, an
 * empty order field or a limit of 0 or less drops that clause.
 */
using System;
using System.Text;

namespace BrataRen.Framework.Services.SQLite {

	[Serializable]
	public struct SqliteQuery : ISqliteCommandBuilder {
		public string tableName;
		public string orderByFieldName;
		public SqliteOrderType orderType;
		public int limit;
		public string condition;

		public SqliteQuery(string tblName) {
			tableName = tblName;
			orderByFieldName = string.Empty;
			orderType = SqliteOrderType.Ascending;
			limit = 0;
			condition = null;
		}

		public string sqliteOrderType {
			get {
				switch (orderType) {
					case SqliteOrderType.Ascending: return "ASC";
					case SqliteOrderType.Descending: return "DESC";
					default:
					return "UNDEFINED";
				}
			}
		}

		public string GetCommandText() {
			StringBuilder sb = new StringBuilder(string.Format("SELECT * FROM {0}", tableName));
			if (!string.IsNullOrEmpty(condition)) {
				sb.AppendFormat(" WHERE {0}", condition);
			}
			if (!string.IsNullOrEmpty(orderByFieldName)) {
				sb.AppendFormat(" ORDER BY {0} {1}", orderByFieldName, sqliteOrderType);
			}
			if (limit > 0) {
				sb.AppendFormat(" LIMIT {0}", limit);
			}
			sb.Append(";");
			return sb.ToString();
		}
	}
}
