/*
 * Lets a second query be built through the shared query builder in the middle of a larger fluent
 * chain, and then hands control back to the object that created it. Each chaining method forwards
 * to the base builder and returns this instance typed as ICombineSelect<T>. Each parameterless
 * overload wraps this builder in a scope object typed the same way, so the chain keeps the combine
 * interface until End returns the stored parent.
 */
namespace BrataRen.Framework.Services.SQLite {
	public class SqliteCombineQueryBuilder<T> : SqliteQueryBuilder, ICombineSelect<T> {
		/// <summary>
		/// End returns this object. The constructor stores it once and nothing replaces it, so the
		/// chain always resumes on the same parent.
		/// </summary>
		private T _parent = default(T);

		public SqliteCombineQueryBuilder(T parent, string combineKeyword) {
			_parent = parent;
			CombineKeyword = combineKeyword;
		}

		#region PROPERTIES

		/// <summary>
		/// Fixed at construction, because the private setter means only the constructor assigns it.
		/// </summary>
		public string CombineKeyword { get; private set; }

		#endregion PROPERTIES

		#region IBuilder SQL Implementation

		/// <summary>
		/// These members hide the base methods with new rather than overriding them. A call made
		/// through a SqliteQueryBuilder-typed reference therefore runs the base version and returns
		/// the base type, which leaves the combine chain. Keep the reference typed as
		/// ICombineSelect&lt;T&gt; or as this class.
		/// </summary>
		public new ICombineSelect<T> Select(string tableName, string asAlias = null) {
			base.Select(tableName, asAlias);
			return this;
		}

		public new ICombineSelect<T> Fields(params string[] fields) {
			base.Fields(fields);
			return this;
		}

		/// <summary>
		/// Each call creates a new scope object over this builder and changes no state here. The
		/// scope is typed on ICombineSelect&lt;T&gt;, so it carries this builder's interface.
		/// </summary>
		public new ISelectFields<ICombineSelect<T>> Fields() {
			return new SelectFields<ICombineSelect<T>>(this);
		}

		public new ICombineSelect<T> LeftJoin(string tableName, string asAlias, string expression) {
			base.LeftJoin(tableName, asAlias, expression);
			return this;
		}

		/// <summary>
		/// Unlike the three-argument overload, this one takes no join expression. The keyword,
		/// table and alias go to the returned scope, which is built over this builder.
		/// </summary>
		public new IJoinOrSubQueryExprScope<ICombineSelect<T>> LeftJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "LEFT JOIN", tableName, asAlias);
		}

		public new ICombineSelect<T> RightJoin(string tableName, string asAlias, string expression) {
			base.RightJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ICombineSelect<T>> RightJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "RIGHT JOIN", tableName, asAlias);
		}

		public new ICombineSelect<T> InnerJoin(string tableName, string asAlias, string expression) {
			base.InnerJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ICombineSelect<T>> InnerJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "INNER JOIN", tableName, asAlias);
		}

		public new ICombineSelect<T> CrossJoin(string tableName, string asAlias, string expression) {
			base.CrossJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ICombineSelect<T>> CrossJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "CROSS JOIN", tableName, asAlias);
		}

		public new ICombineSelect<T> FullOuterJoin(string tableName, string asAlias, string expression) {
			base.FullOuterJoin(tableName, asAlias, expression);
			return this;
		}

		public new IJoinOrSubQueryExprScope<ICombineSelect<T>> FullOuterJoin(string tableName, string asAlias) {
			return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "FULL OUTER JOIN", tableName, asAlias);
		}

		public new ICombineSelect<T> Where(params string[] expressions) {
			base.Where(expressions);
			return this;
		}

		public new IConditionalExprScope<ICombineSelect<T>> Where() {
			return new ConditionalExprScope<ICombineSelect<T>>(this);
		}

		public new ICombineSelect<T> OrderBy(string fieldName, OrderType orderType) {
			base.OrderBy(fieldName, orderType);
			return this;
		}

		public new ICombineSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType) {
			base.OrderBy(fieldAlias, fieldName, orderType);
			return this;
		}

		public new ISelectOrderBy<ICombineSelect<T>> OrderBy() {
			return new SelectOrderBy<ICombineSelect<T>>(this);
		}

		public new ICombineSelect<T> GroupBy(string fieldName) {
			base.GroupBy(fieldName);
			return this;
		}

		public new ICombineSelect<T> GroupBy(string fieldAlias, string fieldName) {
			base.GroupBy(fieldAlias, fieldName);
			return this;
		}

		public new ISelectGroupBy<ICombineSelect<T>> GroupBy() {
			return new SelectGroupBy<ICombineSelect<T>>(this);
		}

		public new ICombineSelect<T> Having(params string[] expressions) {
			base.Having(expressions);
			return this;
		}

		public new IHavingExprScope<ICombineSelect<T>> Having() {
			return new HavingExprScope<ICombineSelect<T>>(this);
		}

		/// <summary>
		/// skip defaults to 0, so Limit(10) forwards first=10 and skip=0 to the base builder.
		/// </summary>
		public new ICombineSelect<T> Limit(int first, int skip = 0) {
			base.Limit(first, skip);
			return this;
		}

		#endregion IBuilder Implementation

		/// <summary>
		/// Returns the stored parent unchanged. Unlike the sub-query builder's End, it passes none
		/// of this builder's text to the parent.
		/// </summary>
		public T End() {
			return _parent;
		}
	}
}
