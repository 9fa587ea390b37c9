/*
 * Builds a nested query through the shared query builder and, when finished, writes it into its
 * parent as a keyword followed by the parenthesised query. The chaining members forward to the
 * base builder and return this instance typed as ISubSelect<T>. Parameterless overloads wrap this
 * builder in scope objects typed the same way. Only End touches the parent, passing it the
 * finished text through ApplySubSelect from the ISubSelectDelegate constraint.
 */
namespace BrataRen.Framework.Services.SQLite {
	public class SqliteSubQueryBuilder<T> : SqliteQueryBuilder, ISubSelect<T>
		where T : ISubSelectDelegate {
		private T _parent = default(T);
		private string _fieldName;
		/// <summary>
		/// Optional, and used by End only when _fieldName is set.
		/// </summary>
		private string _fieldAlias;

		/// <summary>
		/// fieldName and fieldAlias default to null, which makes End emit only the keyword and the
		/// query.
		/// </summary>
		public SqliteSubQueryBuilder(T parent, string keyword, string fieldName = null, string fieldAlias = null) {
			_parent = parent;
			Keyword = keyword;
			_fieldName = fieldName;
			_fieldAlias = fieldAlias;
		}

		#region PROPERTIES

		public string Keyword { get; private set; }

		#endregion PROPERTIES

		#region IBuilder SQL Implementation

		/// <summary>
		/// These hide the base methods with new rather than overriding them. Calls through a
		/// SqliteQueryBuilder-typed reference run the base version and return the base type, which
		/// breaks the ISubSelect&lt;T&gt; chain.
		/// </summary>
		public new ISubSelect<T> Select(string tableName, string asAlias = null) {
			base.Select(tableName, asAlias);
			return this;
		}

		public new ISubSelect<T> Fields(params string[] fields) {
			base.Fields(fields);
			return this;
		}

		public new ISelectFields<ISubSelect<T>> Fields() {
			return new SelectFields<ISubSelect<T>>(this);
		}

		public new ISubSelect<T> LeftJoin(string tableName, string asAlias, string expression) {
			base.LeftJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ISubSelect<T>> LeftJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "LEFT JOIN", tableName, asAlias);
		}

		public new ISubSelect<T> RightJoin(string tableName, string asAlias, string expression) {
			base.RightJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ISubSelect<T>> RightJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "RIGHT JOIN", tableName, asAlias);
		}

		public new ISubSelect<T> InnerJoin(string tableName, string asAlias, string expression) {
			base.InnerJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ISubSelect<T>> InnerJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "INNER JOIN", tableName, asAlias);
		}

		public new ISubSelect<T> CrossJoin(string tableName, string asAlias, string expression) {
			base.CrossJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ISubSelect<T>> CrossJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "CROSS JOIN", tableName, asAlias);
		}

		public new ISubSelect<T> FullOuterJoin(string tableName, string asAlias, string expression) {
			base.FullOuterJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ISubSelect<T>> FullOuterJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "FULL OUTER JOIN", tableName, asAlias);
		}

		public new ISubSelect<T> Where(params string[] expressions) {
			base.Where(expressions);
			return this;
		}

		/// <summary>
		/// Each call creates a new ConditionalExprScope over this builder and stores no state here.
		/// </summary>
		public new IConditionalExprScope<ISubSelect<T>> Where() {
			return new ConditionalExprScope<ISubSelect<T>>(this);
		}

		public new ISubSelect<T> OrderBy(string fieldName, OrderType orderType) {
			base.OrderBy(fieldName, orderType);
			return this;
		}

		public new ISubSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType) {
			base.OrderBy(fieldAlias, fieldName, orderType);
			return this;
		}

		public new ISelectOrderBy<ISubSelect<T>> OrderBy() {
			return new SelectOrderBy<ISubSelect<T>>(this);
		}

		public new ISubSelect<T> GroupBy(string fieldName) {
			base.GroupBy(fieldName);
			return this;
		}

		public new ISubSelect<T> GroupBy(string fieldAlias, string fieldName) {
			base.GroupBy(fieldAlias, fieldName);
			return this;
		}

		public new ISelectGroupBy<ISubSelect<T>> GroupBy() {
			return new SelectGroupBy<ISubSelect<T>>(this);
		}

		public new ISubSelect<T> Having(params string[] expressions) {
			base.Having(expressions);
			return this;
		}

		public new IHavingExprScope<ISubSelect<T>> Having() {
			return new HavingExprScope<ISubSelect<T>>(this);
		}

		public new ISubSelect<T> Limit(int first, int skip = 0) {
			base.Limit(first, skip);
			return this;
		}

		#endregion IBuilder Implementation

		/// <summary>
		/// Call this once, after the inner query is fully built, because each call reads
		/// GetCommandText at that moment and sends the text to the parent again. With keyword IN,
		/// no field name and inner text Q, the parent receives IN (Q) with a trailing space. With a
		/// field name, the ApplyFieldAlias result and a space come first. GetType passes this
		/// builder's runtime type.
		/// </summary>
		public T End() {
			string before = string.Empty;
			if (_fieldName != null) {
				before = Helper.ApplyFieldAlias(_fieldName, _fieldAlias) + " ";
			}
			_parent.ApplySubSelect(GetType(), before + Keyword + " (" + GetCommandText() + ") ");

			return _parent;
		}
	}
}
