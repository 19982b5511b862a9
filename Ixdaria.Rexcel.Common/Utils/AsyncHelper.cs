using System;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Common.Utils
{
    /// <summary>Runs a call in the background through Excel-DNA, keyed by (path, body), as an RTD-style function does.</summary>
    public class AsyncHelper
    {
        public static AsyncHelper Instance { get; } = new AsyncHelper();

        private AsyncHelper()
        {
        }

        /// <summary>Returns the finished result (a completed task stays a task); throws GettingDataException while pending.</summary>
        public T Run<T>(string path, object jsonBody, Func<T> func)
        {
            // The pair (path, jsonBody) identifies the call. The same pair returns the pending or
            // finished result instead of starting func again.
            var result = ExcelAsyncUtil.Run(path, jsonBody, () =>
            {
                object value = func();
                // A returned task is awaited on the background thread, so the task handed back has
                // already finished.
                if (value is Task task)
                {
                    ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
                }

                return value;
            });

            // Excel-DNA returns #N/A while the call has not finished.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                throw new GettingDataException();
            }

            return (T)result;
        }
    }
}
