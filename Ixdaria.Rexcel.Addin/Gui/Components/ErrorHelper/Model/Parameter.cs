namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model
{
    /// <summary>The Excel argument an error refers to.</summary>
    public class Parameter
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }

        public string SuggestedValue { get; set; }

        public string[] AllowedValues { get; set; }
    }
}
