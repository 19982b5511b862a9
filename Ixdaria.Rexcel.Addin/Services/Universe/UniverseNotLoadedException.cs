/*
 * Reports that the universe failed to load, tied to the asset-IDs parameter with no specific
 * value.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	public class UniverseNotLoadedException : AttributeException
	{
		public UniverseNotLoadedException()
			: base("The Universe is not loaded correctly",
				"Check your API key and click Synchronize button.", Parameters.AssetIds, null)
		{
		}
	}
}
