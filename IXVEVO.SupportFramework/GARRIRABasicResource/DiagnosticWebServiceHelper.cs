namespace IXVEVO.SupportFramework.GARRIRABasicResource {
    public delegate void Diag_Cancelled(object sender, DiagCancelEventArgs e);

    public enum UIResult : int {
        /// <summary>
        /// As 0, this is also the value of an unset or default UIResult.
        /// </summary>
        SUCCESS_INITIAL = 0,
        SUCCESS_REFRESH = 1,
        UNKNOWN_EXCEPTION = 2
    }
}
