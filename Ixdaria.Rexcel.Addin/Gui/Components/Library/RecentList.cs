using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library
{
    /// <summary>The last opened entries, most recent first, at most <see cref="MaxEntries"/>.</summary>
    public class RecentList
    {
        private const int MaxEntries = 5;

        private readonly List<string> _entries;

        public RecentList(List<string> entries)
        {
            // Copies at most five entries, so the caller's list is never modified.
            _entries = entries.Take(MaxEntries).ToList();
        }

        public void AddEntry(string entry)
        {
            // A repeated entry moves to the front: adding b to [a,b,c] gives [b,a,c]. Adding f to
            // [a,b,c,d,e] drops e.
            _entries.Remove(entry);
            _entries.Insert(0, entry);
            if (_entries.Count > MaxEntries)
            {
                _entries.RemoveAt(MaxEntries);
            }
        }

        public List<string> GetList()
        {
            // Returns a copy, so callers cannot change the stored order.
            return new List<string>(_entries);
        }
    }
}
