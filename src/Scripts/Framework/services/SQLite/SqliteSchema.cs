/*
 * Describes a database's tables in memory and turns them into CREATE TABLE statements and
 * validation checks. A schema holds its tables in the order they were added. Each table keeps its
 * primary key as the first entry of its field list, plus a list of nullable field names.
 * SqliteDatabase copies the schema, runs GetCreateCommands when it opens, and asks tables to
 * validate rows and keys before writes.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite {

	[Serializable]
	public class SqliteSchema {
		public string databaseName;
		public readonly List<SqliteTable> tables = new List<SqliteTable>();

		public SqliteSchema() { }

		public SqliteSchema(string dbName) {
			databaseName = dbName;
		}

		public SqliteSchema(string dbName, SqliteTable table) {
			databaseName = dbName;
			AddTable(table);
		}

		public SqliteSchema(SqliteSchema copySchema) {
			databaseName = copySchema.databaseName;
			foreach (SqliteTable table in copySchema.tables) {
				AddTable(new SqliteTable(table));
			}
		}

		public void AddTable(SqliteTable table) {
			tables.Add(table);
		}

		/// <summary>
		/// A linear, case-sensitive exact match that returns the first table with that name, or
		/// null if none matches.
		/// </summary>
		public SqliteTable GetTable(string tableName) {
			foreach (SqliteTable table in tables) {
				if (table.name == tableName) {
					return table;
				}
			}
			return null;
		}

		public List<string> GetCreateCommands() {
			List<string> commands = new List<string>();

			foreach (SqliteTable table in tables) {
				commands.Add(table.GetCreateCommand());
			}

			return commands;
		}
	}

	[Serializable]
	public class SqliteTable {
		public string name;
		public SqliteField primaryKey;
		public List<SqliteField> fields;
		public List<string> nullables;

		public SqliteTable(string tableName, string primaryKeyName, SqliteFieldType primaryKeyType) {
			name = tableName;
			primaryKey = new SqliteField(primaryKeyName, primaryKeyType);
			// The primary key is also the first field, so GetField and ValidateSchema find it like
			// any other column.
			fields = new List<SqliteField>() { primaryKey };
			nullables = new List<string>();
		}

		public SqliteTable(SqliteTable copyTable) {
			name = copyTable.name;
			primaryKey = new SqliteField(copyTable.primaryKey.name, copyTable.primaryKey.type);
			fields = new List<SqliteField>() { primaryKey };
			foreach (SqliteField field in copyTable.fields) {
				AddField(field.name, field.type, false);
			}
		}

		public void AddField(string fieldName, SqliteFieldType fieldType, bool isNullable = false) {
			// There is no duplicate check: a field with an existing name is appended again, and
			// GetField keeps returning the first one.
			fields.Add(new SqliteField(fieldName, fieldType));
			if (isNullable) {
				nullables.Add(fieldName);
			}
		}

		public SqliteField GetField(string fieldName) {
			foreach (SqliteField field in fields) {
				if (field.name == fieldName) {
					return field;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: table items, key id Int, field name String and nullable field note String give
		/// CREATE TABLE IF NOT EXISTS 'items' ('id' INTEGER PRIMARY KEY, 'name' TEXT NOT NULL,
		/// 'note' TEXT NULL); fields named like the key are skipped, so the key is declared once.
		/// </summary>
		public string GetCreateCommand() {
			StringBuilder sb = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
			sb.AppendFormat("'{0}' ('{1}' {2} PRIMARY KEY", name, primaryKey.name, primaryKey.sqliteNativeType);
			foreach (SqliteField field in fields) {
				if (field.name != primaryKey.name) {
					sb.AppendFormat(", '{0}' {1} {2}", field.name, field.sqliteNativeType, !nullables.Contains(field.name) ? "NOT NULL" : "NULL");
				}
			}
			sb.Append(");");
			return sb.ToString();
		}

		/// <summary>
		/// Checks only the listed fields, by name and declared type, not the runtime type of value.
		/// Table columns missing from the list are not reported. Returns null when all checks pass.
		/// </summary>
		public string ValidateSchema(List<SqliteField> validateFields) {
			foreach (SqliteField field in validateFields) {
				if (field == null) {
					return string.Format("[SQLITE] schema validation failed in table {0}", name);
				}
				SqliteField matchingField = GetField(field.name);
				if (matchingField == null) {
					return string.Format("[SQLITE] schema validation failed in table {0}: field {1} not found", name, field.name);
				}
				if (matchingField.type != field.type) {
					return string.Format("[SQLITE] type {0} for field {1} in table {2} does not match expected type {3}", field.type, field.name, name, matchingField.type);
				}
			}
			return null;
		}

		public string ValidatePrimaryKey(SqliteField index) {
			if (index.name != primaryKey.name) {
				return string.Format("[SQLITE] schema validation failed in table {0}: index {1} does not match primary key {2}", name, index.name, primaryKey.name);
			}
			if (index.type != primaryKey.type) {
				return string.Format("[SQLITE] schema validation failed in table {0}: index type {1} does not match primary key type {2}", name, index.type, primaryKey.type);
			}
			return null;
		}
	}
}
