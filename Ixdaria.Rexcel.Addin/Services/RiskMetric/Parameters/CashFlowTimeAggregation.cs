namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    /// <summary>
    /// Enumeration of available time aggregation settings for cash flow based analytics
    /// </summary>
    public enum CashFlowTimeAggregation
    {
        /// <summary>
        /// Daily is the zero value, so an unassigned field reads as Daily.
        /// </summary>
        Daily,
        Monthly
    }
}
