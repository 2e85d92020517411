namespace ReportForTeamCityAgent
{
    /// <summary>
    /// Build-configuration statuses in TeamCity
    /// </summary>
    public enum TeamcityBuildStatus
    {
        /// <summary>
        /// Declaration order sets the underlying values, starting at zero.
        /// </summary>
        Success,
        Failure,
        Error,
        Unknown,
        NotAvailable,
    }
}
