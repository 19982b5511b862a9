/*
 * Collects cash-flow request inputs, checks that the chosen display options fit together, and
 * turns them into one request per portfolio built from the shared resource inputs.
 * ToCashFlowRequest is an iterator, so Validate and all building run only when the caller starts
 * enumerating. The first conflicting option therefore surfaces as a RexcelKnownException at that
 * point, not when the method is called.
 */
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System;
    using System.Collections.Generic;
    using Common.Error;
    using Recco2.Dto;
    using Recco2.Dto.CashFlow;

    public class CashFlowParameters : BaseMeasureParameters
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public CashFlowTimeAggregation TimeAggregation { get; set; }

        public bool DisplayCashflowType { get; set; }

        public bool AllDates { get; set; }

        public bool DisplayDates { get; set; }

        public bool RowDirection { get; set; }

        /// <summary>
        /// One context object is built and shared by reference across every yielded request, so
        /// changing one request's Context changes them all. A null MeasureType falls back to the
        /// default measure type's name, and a null start or end date leaves that bound null in the
        /// context.
        /// </summary>
        public IEnumerable<CashFlowRequest> ToCashFlowRequest()
        {
            Validate();

            var context = new CashFlowRequest.CashFlowContext
            {
                MeasureType = MeasureType?.Name ?? Defaults.MeasureType.Name,
                Dates = new CashFlowRequest.CashFlowDates
                {
                    Start = StartDate?.FormatDate(),
                    End = EndDate?.FormatDate()
                },
            };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new CashFlowRequest { Context = context, Portfolio = portfolio };
            }
        }

        /// <summary>
        /// Checks run in this order and the first match throws. Example: DisplayCashflowType with
        /// portfolio level and monthly aggregation fails on the portfolio check, because it comes
        /// before the monthly one.
        /// </summary>
        private void Validate()
        {
            // A single resource at positions level is still allowed; only two or more are
            // rejected.
            if (DisplayCashflowType && CalculationLevel.IsPositions() && Resources.Count > 1)
            {
                throw new RexcelKnownException("Displaying cashflow types is not supported with multiple assets input");
            }

            if (DisplayCashflowType && CalculationLevel.IsPortfolio())
            {
                throw new RexcelKnownException("Displaying cashflow types is not supported for portfolio granularity");
            }
            
            if (DisplayCashflowType && TimeAggregation == CashFlowTimeAggregation.Monthly)
            {
                throw new RexcelKnownException("Displaying cashflow types is not supported for monthly aggregation");
            }
            
            if (AllDates && !DisplayDates)
            {
                throw new RexcelKnownException("Displaying all dates requires DisplayDates to be enabled");
            }
            
            // Equal start and end dates pass, and a missing bound skips the check; only a start
            // strictly later than the end is rejected.
            if (StartDate.HasValue && EndDate.HasValue && StartDate.GetValueOrDefault() > EndDate.GetValueOrDefault())
            {
                throw new RexcelKnownException("Start date cannot be after end date");
            }
        }

    }
}
