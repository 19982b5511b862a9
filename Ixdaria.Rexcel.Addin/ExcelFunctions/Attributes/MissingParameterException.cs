namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MissingParameterException : AttributeException
    {
        public MissingParameterException(ElExcelArgumentAttribute attr)
            : base("Missing mandatory parameter " + attr.Name, null, attr)
        {
        }
    }
}
