/*
 * Exception raised when templates cannot be fetched; it carries a fixed retry message for the
 * user.
 */
using System;

namespace Ixdaria.Rexcel.Addin.Services.Templates
{
	public class TemplatesNotLoadedException : Exception
	{
		public TemplatesNotLoadedException()
			: base(
				"Templates cannot be loaded. Please try again later, or contact the support.")
		{
		}
	}
}
