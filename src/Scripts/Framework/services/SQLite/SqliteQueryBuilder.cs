using System;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.SQLite {
	// Builds the text of a SELECT statement from fluent calls
	public class SqliteQueryBuilder : ISqliteCommandBuilder, ISubSelectDelegate {
		private string _from;
		private readonly List<string> _fields = new List<string>();
		private readonly List<string> _joins = new List<string>();
		private readonly List<string> _where = new List<string>();
		private readonly List<string> _groupBy = new List<string>();
		private readonly List<string> _having = new List<string>();
		private readonly List<string> _orderBy = new List<string>();
		private int _limit;
		private int _skip;

		public SqliteQueryBuilder Select(string tableName, string asAlias = null) {
			_from = asAlias == null ? tableName : tableName + " AS " + asAlias;
			return this;
		}

		public SqliteQueryBuilder Fields(params string[] fields) {
			_fields.AddRange(fields);
			return this;
		}

		public SqliteQueryBuilder LeftJoin(string tableName, string asAlias, string expression) {
			return Join("LEFT JOIN", tableName, asAlias, expression);
		}

		public SqliteQueryBuilder RightJoin(string tableName, string asAlias, string expression) {
			return Join("RIGHT JOIN", tableName, asAlias, expression);
		}

		public SqliteQueryBuilder InnerJoin(string tableName, string asAlias, string expression) {
			return Join("INNER JOIN", tableName, asAlias, expression);
		}

		public SqliteQueryBuilder CrossJoin(string tableName, string asAlias, string expression) {
			return Join("CROSS JOIN", tableName, asAlias, expression);
		}

		public SqliteQueryBuilder FullOuterJoin(string tableName, string asAlias, string expression) {
			return Join("FULL OUTER JOIN", tableName, asAlias, expression);
		}

		public SqliteQueryBuilder Join(string keyword, string tableName, string asAlias, string expression) {
			string join = keyword + " " + tableName + (asAlias == null ? string.Empty : " AS " + asAlias);
			_joins.Add(string.IsNullOrEmpty(expression) ? join : join + " ON " + expression);
			return this;
		}

		public SqliteQueryBuilder Where(params string[] expressions) {
			_where.AddRange(expressions);
			return this;
		}

		public SqliteQueryBuilder OrderBy(string fieldName, OrderType orderType) {
			_orderBy.Add(fieldName + " " + orderType);
			return this;
		}

		public SqliteQueryBuilder OrderBy(string fieldAlias, string fieldName, OrderType orderType) {
			return OrderBy(Helper.ApplyFieldAlias(fieldName, fieldAlias), orderType);
		}

		public SqliteQueryBuilder GroupBy(string fieldName) {
			_groupBy.Add(fieldName);
			return this;
		}

		public SqliteQueryBuilder GroupBy(string fieldAlias, string fieldName) {
			return GroupBy(Helper.ApplyFieldAlias(fieldName, fieldAlias));
		}

		public SqliteQueryBuilder Having(params string[] expressions) {
			_having.AddRange(expressions);
			return this;
		}

		public SqliteQueryBuilder Limit(int first, int skip = 0) {
			_limit = first;
			_skip = skip;
			return this;
		}

		// a sub-select ("field IN (SELECT ...)", "EXISTS (SELECT ...)") is a condition of this query
		public void ApplySubSelect(Type builderType, string expression) {
			_where.Add(expression.Trim());
		}

		public string GetCommandText() {
			StringBuilder sb = new StringBuilder("SELECT ");
			sb.Append(_fields.Count == 0 ? "*" : string.Join(", ", _fields));
			sb.Append(" FROM ").Append(_from);
			foreach (string join in _joins) {
				sb.Append(" ").Append(join);
			}
			if (_where.Count > 0) {
				sb.Append(" WHERE ").Append(string.Join(" AND ", _where));
			}
			if (_groupBy.Count > 0) {
				sb.Append(" GROUP BY ").Append(string.Join(", ", _groupBy));
			}
			if (_having.Count > 0) {
				sb.Append(" HAVING ").Append(string.Join(" AND ", _having));
			}
			if (_orderBy.Count > 0) {
				sb.Append(" ORDER BY ").Append(string.Join(", ", _orderBy));
			}
			if (_limit > 0) {
				sb.Append(" LIMIT ").Append(_limit);
				if (_skip > 0) {
					sb.Append(" OFFSET ").Append(_skip);
				}
			}
			return sb.ToString();
		}
	}
}
