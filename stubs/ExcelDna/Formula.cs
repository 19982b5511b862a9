// Stands in for Excel's formula engine (not Excel): evaluates =NAME(arg, ...) whose arguments are literals, omitted,
// array constants {1,2;3,4} or such calls, and passes them to the registered function as Excel-DNA does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;

namespace Microsoft.Office.Interop.Excel
{
    internal class Formula
    {
        /// <summary>
        /// Only these eight types are accepted, so a function with, for example, a double[] or
        /// double[,] parameter or result is left unregistered here, though Excel-DNA registers
        /// those.
        /// </summary>
        internal static readonly Type[] SupportedTypes =
        {
            typeof(object), typeof(object[]), typeof(object[,]), typeof(string), typeof(double), typeof(bool), typeof(int), typeof(DateTime)
        };

        private readonly string _text;
        private int _position;

        private Formula(string text)
        {
            _text = text;
            _position = 1;
        }

        private char Current => _position < _text.Length ? _text[_position] : '\0';

        /// <summary>The result grid of a formula ("=..."); #NAME? when it cannot be read.</summary>
        internal static object[,] Evaluate(string text)
        {
            try
            {
                var formula = new Formula(text);
                var result = formula.Argument();
                formula.SkipSpaces();
                if (formula._position < text.Length)
                {
                    throw new FormatException();
                }
                return result as object[,] ?? new[,] { { result } };
            }
            catch (FormatException)
            {
                // Any formula text this parser cannot read becomes #NAME? in the cell, whereas
                // Excel refuses to enter a formula with a syntax error; Excel also reads cell
                // references and operators, which this parser does not.
                return new object[,] { { ExcelError.ExcelErrorName } };
            }
        }

        /// <summary>A typed constant: a number, TRUE/FALSE or else the text itself.</summary>
        internal static object ParseConstant(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }
            if (bool.TryParse(text, out var boolean))
            {
                return boolean;
            }
            return text;
        }

        private void SkipSpaces()
        {
            while (Current == ' ')
            {
                _position++;
            }
        }

        private void Expect(char expected)
        {
            SkipSpaces();
            if (Current != expected)
            {
                throw new FormatException();
            }
            _position++;
        }

        // An argument: a scalar, an array constant (object[,]), or the result of a call (scalar when 1x1).
        private object Argument()
        {
            SkipSpaces();
            if (Current == '{')
            {
                return ArrayConstant();
            }
            if (Current == '"')
            {
                return Text();
            }
            var start = _position;
            while (_position < _text.Length && (char.IsLetterOrDigit(Current) || "._+-".IndexOf(Current) >= 0))
            {
                _position++;
            }
            var token = _text.Substring(start, _position - start);
            SkipSpaces();
            if (Current == '(' && token.Length > 0 && char.IsLetter(token[0]))
            {
                _position++;
                var result = Call(token);
                return result.Length == 1 ? result[0, 0] : result;
            }
            var value = ParseConstant(token);
            if (value is string)
            {
                throw new FormatException();
            }
            return value;
        }

        private string Text()
        {
            var text = "";
            _position++;
            while (true)
            {
                if (_position >= _text.Length)
                {
                    throw new FormatException();
                }
                if (Current == '"')
                {
                    _position++;
                    if (Current != '"')
                    {
                        return text;
                    }
                }
                text += Current;
                _position++;
            }
        }

        private object[,] ArrayConstant()
        {
            _position++;
            var rows = new List<List<object>> { new List<object>() };
            while (true)
            {
                // An element here may be a function call, as long as it yields one value; Excel
                // allows only constants inside an array constant.
                var element = Argument();
                if (element is object[,])
                {
                    throw new FormatException();
                }
                rows.Last().Add(element);
                SkipSpaces();
                var separator = Current;
                _position++;
                if (separator == ';')
                {
                    rows.Add(new List<object>());
                }
                else if (separator == '}')
                {
                    break;
                }
                else if (separator != ',')
                {
                    throw new FormatException();
                }
            }
            var columns = rows.Max(r => r.Count);
            var grid = new object[rows.Count, columns];
            for (var r = 0; r < rows.Count; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    // Rows shorter than the longest are padded with #N/A, so {1,2;3} gives a 2x2
                    // grid with #N/A at the bottom right, whereas Excel rejects such a ragged
                    // constant.
                    grid[r, c] = c < rows[r].Count ? rows[r][c] : ExcelError.ExcelErrorNA;
                }
            }
            return grid;
        }

        private object[,] Call(string name)
        {
            var arguments = new List<object>();
            SkipSpaces();
            if (Current == ')')
            {
                _position++;
            }
            else
            {
                while (true)
                {
                    SkipSpaces();
                    arguments.Add(Current == ',' || Current == ')' ? ExcelMissing.Value : Argument());
                    SkipSpaces();
                    var separator = Current;
                    _position++;
                    if (separator == ')')
                    {
                        break;
                    }
                    if (separator != ',')
                    {
                        throw new FormatException();
                    }
                }
            }
            return Invoke(name, arguments);
        }

        private static object[,] Invoke(string name, List<object> arguments)
        {
            var method = ExcelStandIn.FindFunction(name);
            if (method == null)
            {
                return new object[,] { { ExcelError.ExcelErrorName } };
            }
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            object result;
            try
            {
                for (var i = 0; i < parameters.Length; i++)
                {
                    values[i] = Convert(i < arguments.Count ? arguments[i] : ExcelMissing.Value, parameters[i].ParameterType);
                }
                result = method.Invoke(null, values);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is TargetInvocationException)
            {
                result = ExcelError.ExcelErrorValue;
            }
            return ToGrid(method.ReturnType == typeof(void) ? ExcelEmpty.Value : result);
        }

        // As Excel-DNA passes arguments: object keeps a scalar and gets an array as object[,], object[] gets the values row by row.
        private static object Convert(object argument, Type type)
        {
            var grid = argument as object[,];
            if (type == typeof(object))
            {
                return argument;
            }
            if (type == typeof(object[,]))
            {
                return grid ?? new[,] { { argument } };
            }
            if (type == typeof(object[]))
            {
                return grid?.Cast<object>().ToArray() ?? new[] { argument };
            }
            var value = grid != null ? grid[0, 0] : argument;
            if (type == typeof(string))
            {
                return value is ExcelMissing ? "" : value is bool b ? (b ? "TRUE" : "FALSE") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                return !(value is ExcelMissing) && (value is string s ? bool.Parse(s) : System.Convert.ToBoolean(value));
            }
            var number = value is ExcelMissing ? 0 : value is string text ? double.Parse(text, CultureInfo.InvariantCulture) : System.Convert.ToDouble(value);
            if (type == typeof(int))
            {
                return (int)number;
            }
            return type == typeof(DateTime) ? (object)DateTime.FromOADate(number) : number;
        }

        private static object[,] ToGrid(object result)
        {
            if (result is Array array && array.Length > 0 && array.Rank <= 2)
            {
                var twoDimensional = array.Rank == 2;
                var grid = new object[twoDimensional ? array.GetLength(0) : 1, twoDimensional ? array.GetLength(1) : array.Length];
                for (var r = 0; r < grid.GetLength(0); r++)
                {
                    for (var c = 0; c < grid.GetLength(1); c++)
                    {
                        grid[r, c] = ToScalar(twoDimensional
                            ? array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c)
                            : array.GetValue(array.GetLowerBound(0) + c));
                    }
                }
                return grid;
            }
            return new[,] { { result is Array ? ExcelError.ExcelErrorValue : ToScalar(result ?? ExcelEmpty.Value) } };
        }

        private static object ToScalar(object value)
        {
            switch (value)
            {
                case DateTime date:
                    return date.ToOADate();
                case int _:
                case long _:
                case short _:
                case float _:
                case decimal _:
                    return System.Convert.ToDouble(value);
                default:
                    return value;
            }
        }
    }
}
