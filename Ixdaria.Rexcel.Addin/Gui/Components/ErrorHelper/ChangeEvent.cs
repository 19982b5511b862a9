/*
 * Records a change to a worksheet range together with the time it was created, so that a later
 * change event can test whether both belong to one paste. Two events count as a paste when their
 * ranges have the same number of rows and columns and the later one was created within a fixed
 * time window.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Error = Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model.Error;

namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper
{
  public class ChangeEvent
  {
    /// <summary>
    /// ToFileTime counts 100-nanosecond intervals, so 1000000 units equal 0.1 seconds.
    /// </summary>
    private const int MaxTimeDifference = 1000000;
    private readonly List<Error> _errors;
    private readonly long _eventTimestamp;

    public Range Range { get; }

    public ChangeEvent(Range range)
    {
      _eventTimestamp = System.DateTime.Now.ToFileTime();
      _errors = new List<Error>();
      Range = range;
    }

    public void AddError(Error error)
    {
      _errors.Add(error);
    }

    public bool IsPasteEvent(ChangeEvent currentEvent)
    {
      return HasSameSize(currentEvent) && HasSameTime(currentEvent);
    }

    private bool HasSameSize(ChangeEvent changeEvent)
    {
      return changeEvent.Range.Columns.Count == Range.Columns.Count && changeEvent.Range.Rows.Count == Range.Rows.Count;
    }

    private bool HasSameTime(ChangeEvent changeEvent)
    {
      // Only the signed difference is checked, so an argument created before this event gives a
      // negative difference and also passes.
      return changeEvent._eventTimestamp - _eventTimestamp <= MaxTimeDifference;
    }
  }
}
