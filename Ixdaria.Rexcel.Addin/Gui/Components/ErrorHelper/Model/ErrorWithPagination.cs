namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model
{
    /// <summary>An error with its 1-based position among the errors of its worksheet.</summary>
    public class ErrorWithPagination
    {
        public Error Error { get; set; }

        public int Index { get; set; }

        public int Count { get; set; }
    }
}
