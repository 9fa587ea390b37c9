/*
 * Describes one table column as a name, an abstract type and an optional value, and maps that type
 * to and from SQLite's INTEGER, REAL and TEXT names. The row and result containers that Query
 * fills are defined here too.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite {
	[Serializable]
	public class SqliteField {
		public string name;
		public SqliteFieldType type;
		public object value;

		public SqliteField(string n, SqliteFieldType t, object v = null) {
			name = n;
			type = t;
			value = v;
		}
		public SqliteField(string n, string t, object v = null) {
			name = n;
			type = GetFieldTypeFromNativeType(t);
			value = v;
		}
		/// <summary>
		/// The copy converts by declared type. Int and Float use unboxing casts, which succeed only
		/// when value holds exactly a boxed int or float; a boxed long or double throws
		/// InvalidCastException.
		/// </summary>
		public SqliteField(SqliteField copyField) {
			name = copyField.name.ToString();
			type = copyField.type;
			switch (copyField.type) {
				case SqliteFieldType.String: { value = copyField.GetStringValue(); }
				break;
				case SqliteFieldType.Int: { value = copyField.GetIntValue(); }
				break;
				case SqliteFieldType.Float: { value = copyField.GetFloatValue(); }
				break;
				default:
				value = copyField.value;
				break;
			}
		}

		public string sqliteNativeType {
			get { return GetNativeTypeFromFieldType(type); }
		}

		public string GetStringValue() {
			return value.ToString();
		}
		public int GetIntValue() {
			return (int)value;
		}
		public float GetFloatValue() {
			return (float)value;
		}

		/// <summary>
		/// The inverse of GetFieldTypeFromNativeType: Int maps to INTEGER and back. Any other type
		/// logs an error and yields UNDEFINED.
		/// </summary>
		private static string GetNativeTypeFromFieldType(SqliteFieldType type) {
			switch (type) {
				case SqliteFieldType.Int: return "INTEGER";
				case SqliteFieldType.Float: return "REAL";
				case SqliteFieldType.String: return "TEXT";
				default:
				Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + type);
				return "UNDEFINED";
			}
		}

		private static SqliteFieldType GetFieldTypeFromNativeType(string t) {
			switch (t) {
				case "INTEGER": return SqliteFieldType.Int;
				case "REAL": return SqliteFieldType.Float;
				case "TEXT": return SqliteFieldType.String;
			}
			Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + t);
			return SqliteFieldType.Undefined;
		}
	}

	public class SqliteQueryResultRow {
		/// <summary>
		/// Keys are SqliteField instances and compare by reference.
		/// </summary>
		public readonly Dictionary<SqliteField, object> fields = new Dictionary<SqliteField, object>();
	}

	public class SqliteQueryResult {
		public readonly List<SqliteQueryResultRow> rows = new List<SqliteQueryResultRow>();
	}
}
