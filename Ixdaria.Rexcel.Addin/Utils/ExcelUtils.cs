/*
 * Helpers that classify Excel-DNA arguments and throw MissingParameterException for blank
 * mandatory ones.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;

namespace Ixdaria.Rexcel.Addin.Utils
{
	public static class ExcelUtils
	{
		public static bool IsEmpty(object o)
		{
			switch (o)
			{
				case ExcelDna.Integration.ExcelMissing _:
				case ExcelDna.Integration.ExcelEmpty _:
					return true;
			}

			if (o is null) return true;

			if (o is object[] inlineArray)
			{
				// A one-element array counts as empty when its element does, so {" "} or {null} is
				// empty but {"", ""} is not.
				return inlineArray.Length == 0 || (inlineArray.Length == 1 && IsEmpty(inlineArray[0]));
			}

			// Whitespace-only strings are empty; numbers, booleans and Excel errors are not.
			return o is string s && string.IsNullOrWhiteSpace(s);
		}

		public static bool IsError(object o)
		{
			return o is ExcelDna.Integration.ExcelError;
		}

		public static void ThrowMissingParameter(ElExcelArgumentAttribute parameterAttribute)
		{
			throw new MissingParameterException(parameterAttribute);
		}

		public static void CheckMandatoryParameter(object value, ElExcelArgumentAttribute parameterAttribute)
		{
			if (IsEmpty(value)) ThrowMissingParameter(parameterAttribute);
		}
	}
}
