/*
 * Evaluates formulas by recursive descent: Simplify resets the shared text and position, then Sum,
 * Product, Signed and Primary each consume text from pos and call the next level, so binding
 * tightens from + - to * / to signs and ^ to numbers, names and parentheses. Variables persist
 * across Simplify calls until removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PeldaRa.Library.Math.Parser
{
    /// <summary>
    /// Result of <see cref="Parser.Simplify"/>: a whole number within the int range is INTEGER, any other number DOUBLE.
    /// </summary>
    public class SimplificationReturnValue
    {
        public enum ReturnTypes
        {
            DOUBLE,
            INTEGER
        }

        public ReturnTypes ReturnType;
        public double DoubleValue;
        public int IntValue;
    }

    /// <summary>
    /// Evaluates formulas with + - * / ^, parentheses, signs, numbers with a decimal point and named variables.
    /// Unknown names and malformed formulas throw.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Names match case-sensitively; AddVariable overwrites an existing value.
        /// </summary>
        readonly Dictionary<string, double> variables = new Dictionary<string, double>();
        string text;
        int pos;

        public void AddVariable(string name, double value)
        {
            variables[name] = value;
        }

        public void RemoveVariable(string name)
        {
            variables.Remove(name);
        }

        public void RemoveAllVariables()
        {
            variables.Clear();
        }

        public SimplificationReturnValue Simplify(string formula)
        {
            text = formula;
            pos = 0;
            double value = Sum();
            SkipBlanks();
            // Leftover text, such as the ')' in "2)", is an error rather than ignored.
            if (pos < text.Length) throw new FormatException("Unexpected '" + text[pos] + "' at " + pos);

            SimplificationReturnValue result = new SimplificationReturnValue { DoubleValue = value };
            // "7/2" gives 3.5 as DOUBLE, "8/2" gives 4 as INTEGER; NaN and infinities fail these
            // tests and stay DOUBLE.
            if (value == System.Math.Floor(value) && value >= int.MinValue && value <= int.MaxValue)
            {
                result.ReturnType = SimplificationReturnValue.ReturnTypes.INTEGER;
                result.IntValue = (int)value;
            }
            return result;
        }

        double Sum()
        {
            double value = Product();
            while (true)
            {
                // Left-associative: "8-3-2" is (8-3)-2 = 3.
                if (Take('+')) value += Product();
                else if (Take('-')) value -= Product();
                else return value;
            }
        }

        double Product()
        {
            double value = Signed();
            while (true)
            {
                if (Take('*')) value *= Signed();
                else if (Take('/')) value /= Signed();
                else return value;
            }
        }

        double Signed()
        {
            // Signs bind looser than ^, so "-2^2" is -(2^2) = -4.
            if (Take('-')) return -Signed();
            if (Take('+')) return Signed();
            double value = Primary();
            // The exponent is parsed by Signed, making ^ right-associative ("2^3^2" is 2^9 = 512)
            // and allowing "2^-1".
            return Take('^') ? System.Math.Pow(value, Signed()) : value;
        }

        double Primary()
        {
            if (Take('('))
            {
                double value = Sum();
                if (!Take(')')) throw new FormatException("Missing ')'");
                return value;
            }
            SkipBlanks();
            int start = pos;
            // Any run of digits and dots is taken, so "1.2.3" reaches double.Parse and throws
            // there.
            if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
            {
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                {
                    pos++;
                    if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
                    while (pos < text.Length && char.IsDigit(text[pos])) pos++;
                }
                return double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) pos++;
            string name = text.Substring(start, pos - start);
            double variable;
            // An empty name means an operand starts with an unexpected character, e.g. the '*' in
            // "*3".
            if (name.Length == 0 || !variables.TryGetValue(name, out variable))
                throw new FormatException("Unknown name '" + name + "' at " + start);
            return variable;
        }

        bool Take(char c)
        {
            SkipBlanks();
            // Blanks are skipped first, so spaces may surround every operator and parenthesis.
            if (pos < text.Length && text[pos] == c) { pos++; return true; }
            return false;
        }

        void SkipBlanks()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }
    }
}
