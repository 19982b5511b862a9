using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Common.Error;
using log4net;
using System;
using System.Runtime.CompilerServices;
using Ixdaria.Rexcel.Addin.Services.Asset;
using Ixdaria.Rexcel.Addin.Services.RiskMetric;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Utils;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions
{
    /// <summary>
    /// Defines a base class for Excel User Defined Functions (UDFs).
    /// </summary>
    public abstract class BaseUdf : IExcelAddIn
    {
        /// <summary>
        /// Static services are shared by every UDF call and are built once, from
        /// Configuration.Instance, when the class initialises.
        /// </summary>
        public static AssetService AssetService = new AssetService(Configuration.Instance);

        public static RiskMetricService RiskMetricService = new RiskMetricService(Configuration.Instance);

        public const string Partial = "Partial";

        public const string GettingDataMessage = "#GETTING_DATA";

        /// <summary>
        /// Executes a task within a protected environment in order to handle exceptions.
        /// </summary>
        /// <param name="task">The task to execute.</param>
        /// <param name="log">The logger</param>
        /// <param name="methodName">The current exe context</param>
        /// <returns>The 2 dimensional result of the task.</returns>
        protected static object[,] ExecuteSafe(Func<object[,]> task, ILog log, [CallerMemberName] string methodName = null)
        {
            try
            {
                // Runs before the task, so any error shown while the task runs belongs to the
                // current call.
                ErrorHelper.Instance.SetCurrentExecutionContext();

                // FilterExceptions is inside the try, so an error while filtering also falls
                // through to HandleException.
                return FilterExceptions(task.Invoke());
            }
            catch (Exception ex)
            {
                return HandleException(ex, log);
            }
        }

        /// <summary>
        /// Convert exceptions in error messages.
        /// <para>This is because Excel is not aware of exceptions, since it is not a managed code.</para>
        /// </summary>
        /// <param name="elements">The elements to parse</param>
        private static object[,] FilterExceptions(object[,] elements)
        {
            var rows = elements.GetLength(0);
            var columns = elements.GetLength(1);

            // Results go into a new array of the same size; the task's array is never changed.
            var results = new object[rows, columns];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    if (elements[i, j] is RexcelKnownException e)
                    {
                        if (ErrorHelper.Instance.Enabled)
                        {
                            // Passes the cell position so the message can point to the failing row
                            // and column.
                            ErrorHelper.Instance.ShowErrorMessage(e, i, j);
                            results[i, j] = ExcelError.ExcelErrorNA;
                        }
                        else
                        {
                            // With error display off, the cell shows the exception text instead of
                            // #N/A.
                            results[i, j] = e.Message;
                        }
                    }
                    else
                    {
                        results[i, j] = elements[i, j];
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Handles a given exception.
        /// </summary>
        /// <param name="e">The exception to handle.</param>
        /// <returns>A 1x1 array containing an Excel error object.</returns>
        private static object[,] HandleException(Exception e, ILog log)
        {
            try
            {
                // Matches a GettingDataException whether it was thrown directly or is the
                // innermost cause.
                if (e.GetBaseException() is GettingDataException || e is GettingDataException)
                {
                    // Returns the "#GETTING_DATA" text instead of an error value.
                    return new object[,]
                    {
                        {GettingDataMessage}
                    };
                }

                ErrorHelper.Instance.ShowErrorMessage(e);
                return new object[,]
                {
                    {ExcelError.ExcelErrorNA}
                };
            }
            catch (Exception exception)
            {
                log.Error(exception);
                return new object[,]
                {
                    {exception.Message}
                };
            }
        }

        #region IExcelAddIn implementation

        /// <inheritdoc />
        public virtual void AutoOpen() {}

        /// <inheritdoc />
        public virtual void AutoClose() {}

        #endregion
    }
}
