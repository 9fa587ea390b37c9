/*
 * Keeps one open SQLite connection for a database described by a schema, and runs reads, row
 * replacements and deletes on it. The constructor copies the schema for validation, opens the
 * connection and then creates any missing tables, in that order. Writes return a count or -1 and
 * log problems instead of throwing. Query returns null when the connection is closed and lets
 * reader errors propagate. When the static validation switch is on, each write is checked against
 * the copied schema before its SQL runs.
 */
using UnityEngine;

using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Mono.Data.Sqlite;

namespace BrataRen.Framework.Services.SQLite {
	public class SqliteDatabase {
		/// <summary>
		/// Static, so it applies to every SqliteDatabase instance at once. It is off by default,
		/// which skips all schema checks.
		/// </summary>
		public static bool EnableSchemaValidation = false;

		private string _connectionString;
		private SqliteConnection _connection;

		/// <summary>
		/// A private deep copy of the constructor's schema, used for validation. Later edits to the
		/// caller's schema object do not change what is validated.
		/// </summary>
		private SqliteSchema _schema;

		public SqliteDatabase(SqliteSchema schema) {
			_connectionString = SqliteUtilities.GetConnectionString(schema.databaseName);
			_schema = new SqliteSchema(schema);

			// Must run before CreateSchema, which creates its commands on _connection.
			OpenConnection();
			CreateSchema(schema);
		}

		public SqliteConnection Connection {
			get { return _connection; }
		}

		public ConnectionState GetConnectionState() {
			if (_connection != null) {
				return _connection.State;
			}
			return ConnectionState.Closed;
		}

		public bool IsConnectionOpen() {
			// Only a null connection or the Closed state count as not open. Broken or Connecting
			// count as open here.
			if (_connection == null || _connection.State == System.Data.ConnectionState.Closed) {
				return false;
			}
			return true;
		}

		public void OpenConnection() {
			_connection = new SqliteConnection(_connectionString);
			_connection.Open();
			Debug.Log("[SQLITE] opened connection to database: " + _connectionString);
		}

		public bool TryCloseConnection() {
			// Returns true only when it closed a connection that was Open or Broken. Any other
			// state, or no connection at all, returns false and changes nothing.
			if (_connection != null && (_connection.State == ConnectionState.Open || _connection.State == ConnectionState.Broken)) {
				CloseConnectionImmediately();
				return true;
			}
			return false;
		}

		public void CloseConnectionImmediately() {
			if (!IsConnectionOpen()) {
				return;
			}
			_connection.Close();
			_connection.Dispose();
			_connection = null;
		}

		public SqliteQueryResult Query(string query) {
			if (!IsConnectionOpen()) {
				// Null, not an empty result, signals a closed connection, so callers must tell the
				// two apart.
				return null;
			}

			SqliteQueryResult queryResult = new SqliteQueryResult();

			using (SqliteCommand dbCmd = _connection.CreateCommand()) {
				dbCmd.CommandType = CommandType.Text;
				dbCmd.CommandText = query;

				using (SqliteDataReader reader = dbCmd.ExecuteReader()) {
					while (reader.Read()) {

						SqliteQueryResultRow resultRow = new SqliteQueryResultRow();
						for (int i = 0; i < reader.FieldCount; i++) {
							string fieldName = reader.GetName(i);
							string fieldType = reader.GetDataTypeName(i);
							object fieldValue = reader.GetValue(i);
							// Each row gets new SqliteField keys built from the column name and
							// declared type name. A declared type other than INTEGER, REAL or TEXT
							// logs an error and becomes Undefined. SqliteField does not override
							// Equals or GetHashCode, so these keys compare by reference and must
							// be matched by their name.
							SqliteField field = new SqliteField(fieldName, fieldType);
							resultRow.fields[field] = fieldValue;
						}

						queryResult.rows.Add(resultRow);
					}
				}
			}

			return queryResult;
		}

		public SqliteQueryResult Query(ISqliteCommandBuilder builder) {
			return Query(builder.GetCommandText());
		}

		public SqliteQueryResult QueryTable(ISqliteCommandBuilder builder) {
			return Query(builder.GetCommandText());
		}

		// https://www.sqlite.org/lang_insert.html
		public int ReplaceRowInTable(string tableName, List<SqliteField> row) {
			// Returns 1 on success. It returns -1 for a closed connection, a null or empty row, a
			// failed validation, an affected count other than 1, or an exception.
			if (!IsConnectionOpen()) {
				Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but database connection is closed", tableName);
				return -1;
			}
			if (row == null || row.Count == 0) {
				Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but no data was provided", tableName);
				return -1;
			}

			if (EnableSchemaValidation) {
				string failReason = ValidateSchemaTable(tableName, row);
				if (!string.IsNullOrEmpty(failReason)) {
					Debug.LogError("[SQLITE] INSERT OR REPLACE single row failed -- validation error: " + failReason);
					return -1;
				}
			}

			using (SqliteCommand dbCmd = _connection.CreateCommand()) {

				// Column names are written straight into the SQL, while values are bound as
				// parameters. For fields id and name this builds INSERT OR REPLACE INTO t (id,
				// name) VALUES (@id, @name); row[0] is written without a leading comma, which
				// relies on the empty-row check above.
				StringBuilder sb = new StringBuilder(string.Format("INSERT OR REPLACE INTO {0} (", tableName));
				// add field names
				sb.Append(row[0].name);
				for (int i = 1; i < row.Count; i++) {
					sb.AppendFormat(", {0}", row[i].name);
				}
				// add values
				sb.AppendFormat(") VALUES (@{0}", row[0].name);
				for (int i = 1; i < row.Count; i++) {
					sb.AppendFormat(", @{0}", row[i].name);
				}
				// close values
				sb.Append(");");

				// add values as parameters
				foreach (SqliteField rowField in row) {
					dbCmd.Parameters.AddWithValue(rowField.name, rowField.value);
				}

				try {
					dbCmd.CommandType = CommandType.Text;
					dbCmd.CommandText = sb.ToString();
					int result = dbCmd.ExecuteNonQuery();
					if (result != 1) {
						Debug.LogErrorFormat("[SQLITE] Tried to update a row in table {0} but got unexpected result={1}", tableName, result);
						return -1;
					}
					return result;
				}
				catch (Exception e) {
					Debug.LogException(e);
					Debug.LogError("[SQLITE] INSERT command failed, reason=" + e.Message + ", command=" + sb);
					return -1;
				}
			}
		}

		public int ReplaceRowsInTable(string tableName, List<List<SqliteField>> rows) {
			if (!IsConnectionOpen()) {
				Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but database connection is closed", tableName);
				return -1;
			}
			if (rows.Count == 0) {
				Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but no data was provided", tableName);
				return -1;
			}
			// A single row goes straight to ReplaceRowInTable without a transaction, and its
			// result is returned as is.
			if (rows.Count == 1) {
				return ReplaceRowInTable(tableName, rows[0]);
			}

			// Every row is validated before the transaction begins, so one invalid row means
			// nothing is written.
			if (EnableSchemaValidation) {
				foreach (List<SqliteField> row in rows) {
					string failReason = ValidateSchemaTable(tableName, row);
					if (!string.IsNullOrEmpty(failReason)) {
						Debug.LogError("[SQLITE] INSERT OR REPLACE multiple rows failed -- validation error: " + failReason);
						return -1;
					}
				}
			}

			SqliteTransaction transaction = null;
			bool failed = false;

			try {
				transaction = _connection.BeginTransaction();

				for (int i = 0; i < rows.Count; i++) {
					List<SqliteField> row = rows[i];
					// Each row runs through ReplaceRowInTable on the same connection while the
					// transaction is open. The first result other than 1 stops the loop. Example:
					// with three rows where the second fails, the first row's write is rolled back
					// and -1 is returned.
					int result = ReplaceRowInTable(tableName, row);
					if (result != 1) {
						// transaction failed!
						failed = true;
						break;
					}
				}

				if (!failed) {
					transaction.Commit();
				}
			}
			catch (Exception e) {
				Debug.LogException(e);
				Debug.LogError("SQLITE] INSERT OR REPLACE multiple rows failed with exception: " + e.Message);
				failed = true;
			}

			if (failed) {
				if (transaction != null) {
					try {
						Debug.LogError("[SQLITE] Transaction failed -- rolling back");
						transaction.Rollback();
					}
					catch (Exception e) {
						Debug.LogException(e);
						Debug.LogError("[SQLITE] Rollback failed with exception: " + e.Message);
					}
					finally {
						transaction.Dispose();
					}
				}
				return -1;
			}
			else {
				transaction.Dispose();
				// The result is the number of rows given, not a sum of affected counts.
				return rows.Count;
			}
		}

		public int DeleteRowInTable(string tableName, SqliteField index) {
			if (!IsConnectionOpen()) {
				Debug.LogErrorFormat("[SQLITE] tried to delete rows in table {0} but database connection is closed", tableName);
				return -1;
			}
			if (index.value == null) {
				Debug.LogWarningFormat("[SQLITE]  tried to delete rows in table {0} but no data was provided", tableName);
				return -1;
			}

			if (EnableSchemaValidation) {
				string failReason = ValidateSchemaPrimaryKey(tableName, index);
				if (!string.IsNullOrEmpty(failReason)) {
					Debug.LogError("[SQLITE] DELETE command failed -- validation error: " + failReason);
					return -1;
				}
			}

			using (SqliteCommand dbCmd = _connection.CreateCommand()) {
				// For index id with value 7, this runs DELETE FROM t WHERE id = @id; with @id
				// bound to 7. A result of 0 means no row matched and is returned as success. A
				// count above 1 yields -1 after those rows were already deleted.
				string query = string.Format("DELETE FROM {0} WHERE {1} = @{2};", tableName, index.name, index.name);
				dbCmd.Parameters.AddWithValue(index.name, index.value);
				dbCmd.CommandType = CommandType.Text;
				dbCmd.CommandText = query;
				try {
					int result = dbCmd.ExecuteNonQuery();
					if (result != 1 && result != 0) {
						Debug.LogErrorFormat("[SQLITE] Tried to DELETE a row in table {0} but got unexpected result={1}", tableName, result);
						return -1;
					}
					return result;
				}
				catch (Exception e) {
					Debug.LogException(e);
					Debug.LogError("[SQLITE] DELETE command failed, reason='" + e.Message + "', command=" + query);
					return -1;
				}
			}
		}

		private void CreateSchema(SqliteSchema schema) {
			// Issues one CREATE TABLE IF NOT EXISTS per table, so tables already in the file keep
			// their existing columns. Any SQL error propagates out of the constructor.
			List<string> createCmds = schema.GetCreateCommands();
			foreach (string query in createCmds) {
				using (SqliteCommand dbCmd = _connection.CreateCommand()) {
					dbCmd.CommandType = CommandType.Text;
					dbCmd.CommandText = query;
					int result = dbCmd.ExecuteNonQuery();
				}
			}
		}

		private string ValidateSchemaTable(string tableName, List<SqliteField> fields) {
			SqliteTable table = _schema.GetTable(tableName);
			if (table == null) {
				return string.Format("[SQLITE] schema validation failed: table {0} not found in database {1}", tableName, _schema.databaseName);
			}
			return table.ValidateSchema(fields);
		}

		private string ValidateSchemaPrimaryKey(string tableName, SqliteField index) {
			SqliteTable table = _schema.GetTable(tableName);
			if (table == null) {
				return string.Format("[SQLITE] schema validation failed: table {0} not found in database {1}", tableName, _schema.databaseName);
			}
			return table.ValidatePrimaryKey(index);
		}
	}
}
