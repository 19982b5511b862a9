namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model
{
    /// <summary>An error shown by the error helper for one cell (A1 address without '$').</summary>
    public class Error
    {
        public string CellAddress { get; set; }

        /// <summary>Top-left cell of the formula that produced the error.</summary>
        public string CallerAddress { get; set; }

        public string Message { get; set; }

        public string Explanation { get; set; }

        public Parameter Parameter { get; set; }

        public string DocumentationUrl { get; set; }
    }
}
