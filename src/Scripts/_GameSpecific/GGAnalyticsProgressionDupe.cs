namespace BrataRen.MergeDragons
{
    /// <summary>
    /// This is a duplicate class that exits for resolving dependancy problem
    /// between gameplay module and default modules folder.
    /// </summary>
    public class GGAnalyticsProgressionDupe
    {
        #region Events

        /// <summary>
        /// Changing any of these values changes the event name wherever the constant is used.
        /// </summary>
        public const string VISIBLE = "visible";
        public const string CLICK = "click";
        public const string PURCHASE_SUCCESS = "purchase_success";
        public const string EXPIRED = "expired";
        public const string PURCHASE_FAIL = "purchase_fail";

        #endregion
    }
}
