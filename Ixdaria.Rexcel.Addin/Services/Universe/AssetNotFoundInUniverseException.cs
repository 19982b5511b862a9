/*
 * Reports an asset that is not in the user's universe, tied to the asset-IDs parameter. With
 * isProxy set, the message reads "The proxy asset [X]".
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	public class AssetNotFoundInUniverseException : AttributeException
	{
		public AssetNotFoundInUniverseException(string value, bool isProxy = false)
			: base("The " + (isProxy ? "proxy " : "") + "asset [" + value + "] is not a part of your universe",
				"Try to add this asset to the Universe and then click Synchronize button.",
				Parameters.AssetIds, value)
		{
		}
	}
}
