/*
 * Exception raised when the scenario list cannot be fetched; it carries a fixed retry message for
 * the user.
 */
using System;

namespace Ixdaria.Rexcel.Addin.Services.Scenarios
{
	public class ScenariosNotLoadedException : Exception
	{
		public ScenariosNotLoadedException()
			: base("Scenarios cannot be loaded. Please try again later, or contact the support.")
		{
		}
	}
}
