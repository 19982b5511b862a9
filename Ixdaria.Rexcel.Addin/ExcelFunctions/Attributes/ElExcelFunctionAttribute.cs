/*
 * Base class for Excel-DNA function attributes. It sets the name and description and a category
 * prefixed with "Ixdaria". It also builds a per-function help topic from the configured
 * documentation URL and sets the Excel registration flags. Five subclasses fix the category for
 * admin, helper, market data, risk weight and risk quantity functions, each passing the same flags
 * as the base defaults.
 */
using Ixdaria.Rexcel.Common.Config;
using ExcelDna.Integration;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ElExcelFunctionAttribute : ExcelFunctionAttribute
    {
        /// <summary>
        /// Every category starts with this prefix, and subclasses add their own part after the
        /// separator, for example "Ixdaria Market Data".
        /// </summary>
        private const string CategoryBaseName = "Ixdaria";
        private const string CategorySeparator = " ";

        /// <summary>
        /// The constructor is protected, so a function attribute must come from a subclass. The
        /// defaults register functions as macro-type, exception-safe, thread-safe and non-volatile.
        /// </summary>
        protected ElExcelFunctionAttribute(
            string name,
            string description,
            string category = null,
            bool isMacroType = true,
            bool isExceptionSafe = true,
            bool isThreadSafe = true,
            bool isVolatile = false
        )
        {
            Name = name;
            Description = description;
            Category = CategoryBaseName;

            // A null category leaves just "Ixdaria". An empty string would give "Ixdaria" followed
            // by a trailing space.
            if (category != null)
            {
                Category += CategorySeparator + category;
            }

            // Reads Configuration.Instance each time an instance is built. For the name "elFoo",
            // the topic is the documentation URL followed by "/functions/elFoo.md/".
            HelpTopic = Configuration.Instance.GetDocumentationUrl() + "/functions/" + name + ".md/";
            IsMacroType = isMacroType;
            IsExceptionSafe = isExceptionSafe;
            IsThreadSafe = isThreadSafe;
            IsVolatile = isVolatile;
        }
    }

    /// <summary>
    /// Puts functions under "Ixdaria Admin". The flags passed equal the base defaults, so only the
    /// category differs.
    /// </summary>
    public class AdminFunctionAttribute : ElExcelFunctionAttribute
    {
        public AdminFunctionAttribute(string name, string description) : base(
            name: name,
            description: description,
            category: "Admin",
            isMacroType: true,
            isExceptionSafe: true,
            isThreadSafe: true,
            isVolatile: false) { }
    }
    /// <summary>
    /// Puts functions under "Ixdaria Helpers", with the same flags as the base defaults.
    /// </summary>
    public class HelperFunctionAttribute : ElExcelFunctionAttribute
    {
        public HelperFunctionAttribute(string name, string description) : base(
            name: name,
            description: description,
            category: "Helpers",
            isMacroType: true,
            isExceptionSafe: true,
            isThreadSafe: true,
            isVolatile: false) { }

    }

    /// <summary>
    /// Puts functions under "Ixdaria Market Data", with the same flags as the base defaults.
    /// </summary>
    public class MarketDataFunctionAttribute : ElExcelFunctionAttribute
    {
        public MarketDataFunctionAttribute(string name, string description) : base(
            name: name,
            description: description,
            category: "Market Data",
            isMacroType: true,
            isExceptionSafe: true,
            isThreadSafe: true,
            isVolatile: false) { }
    }

    /// <summary>
    /// Puts functions under "Ixdaria Risk Weights", with the same flags as the base defaults.
    /// </summary>
    public class RiskWeightFunctionAttribute : ElExcelFunctionAttribute
    {
        public RiskWeightFunctionAttribute(string name, string description) : base(
            name: name,
            description: description,
            category: "Risk Weights",
            isMacroType: true,
            isExceptionSafe: true,
            isThreadSafe: true,
            isVolatile: false) { }
    }

    /// <summary>
    /// Puts functions under "Ixdaria Risk Quantities", with the same flags as the base defaults.
    /// </summary>
    public class RiskQuantityFunctionAttribute : ElExcelFunctionAttribute
    {
        public RiskQuantityFunctionAttribute(string name, string description) : base(
            name: name,
            description: description,
            category: "Risk Quantities",
            isMacroType: true,
            isExceptionSafe: true,
            isThreadSafe: true,
            isVolatile: false) { }
    }
}
