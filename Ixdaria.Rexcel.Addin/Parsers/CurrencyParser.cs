/*
 * Reads a currency argument as Currency.Local or a code listed in IsoCurrencies, falling back to
 * Local when empty unless the caller marks it required.
 */
using System;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Asset;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class CurrencyParser
    {
        public static Currency Parse(object rawCurrency, bool required = false)
        {
            if (ExcelUtils.IsEmpty(rawCurrency))
            {
                return required
                    ? throw new MissingParameterException(Parameters.Currency)
                    : Currency.Local;
            }

            // Upper-casing lets lower-case input such as "usd" be looked up as "USD" in
            // IsoCurrencies and stores the code in that form; the Local check ignores case anyway.
            var trimmedCurrency = rawCurrency.ToString().Trim().ToUpper();

            if (trimmedCurrency.Equals(Currency.Local.Name, StringComparison.InvariantCultureIgnoreCase))
                return Currency.Local;

            if (Currency.IsoCurrencies.Contains(trimmedCurrency)) return new Currency(trimmedCurrency);

            throw new InvalidParameterException(Parameters.Currency, rawCurrency.ToString(),
                "This field required currency value in the 3-letters ISO 4217 format. Capitalization does not matter. Metal codes are also allowed."
            );
        }
    }
}
