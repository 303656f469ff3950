using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXRIRIO.Evaluator
{
    public enum TItemType
    {
        TIT_CONSTANT,
        TIT_VARIABLE,
        TIT_FUNCTION,
        TIT_OPERATOR
    }

    /// <summary>
    /// A value of a term: a double, a bool or a string (or what a variable holds).
    /// </summary>
    public class CVariant
    {
        public CVariant(object a_oValue)
        {
            oValue = a_oValue;
        }

        public object oValue { get; private set; }

        public bool isNumber
        {
            get { return oValue is double || oValue is float || oValue is int || oValue is long || oValue is short || oValue is byte || oValue is uint || oValue is ushort || oValue is decimal; }
        }

        public double toDouble()
        {
            if (isNumber)
                return Convert.ToDouble(oValue, CultureInfo.InvariantCulture);
            if (oValue is bool)
                return (bool)oValue ? 1 : 0;
            return double.Parse(toString(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public bool toBool()
        {
            if (oValue is bool)
                return (bool)oValue;
            if (isNumber)
                return toDouble() != 0;
            return bool.Parse(toString());
        }

        public string toString()
        {
            if (oValue == null)
                return "";
            if (isNumber)
                return toDouble().ToString(CultureInfo.InvariantCulture);
            return oValue.ToString();
        }
    }

    /// <summary>
    /// One step of a parsed term, in postfix order: a constant, a variable (itemString is its name,
    /// e.g. "&amp;T12.help"), an operator, or a function call whose parameters are kept as term
    /// texts (itemParams) and evaluated when the function runs.
    /// </summary>
    public class CExecutionItem
    {
        public TItemType itemType { get; internal set; }
        public string itemString { get; internal set; }
        public object itemValue { get; internal set; }
        public List<string> itemParams { get; internal set; }
        /// <summary>
        /// Operands an operator takes (1 for "!" and the sign, else 2).
        /// </summary>
        internal int operandCount { get; set; }
    }

    /// <summary>
    /// Evaluates terms such as "(&amp;12 * 2 &gt; 5) &amp;&amp; &amp;%OnlineMode%" or
    /// "if(&amp;3 == 1, \"on\", \"off\")": numbers (invariant culture), "text" or 'text', True and
    /// False, variables starting with '&amp;', the operators ! * / % + - &lt; &gt; &lt;= &gt;= == !=
    /// &amp;&amp; || (in this order of binding), brackets, and the functions if, not, abs, min, max
    /// and round.
    /// </summary>
    public static class CEvaluator
    {
        private static readonly Dictionary<string, int> OPERATOR_PRIORITY = new Dictionary<string, int>
        {
            { "||", 1 }, { "&&", 2 }, { "==", 3 }, { "!=", 3 },
            { "<", 4 }, { ">", 4 }, { "<=", 4 }, { ">=", 4 },
            { "+", 5 }, { "-", 5 }, { "*", 6 }, { "/", 6 }, { "%", 6 },
            { "!", 7 }, { "NEG", 7 }
        };

        /// <summary>
        /// Turns a term into its postfix steps; a syntax error throws.
        /// </summary>
        public static Queue<CExecutionItem> parseTerm(string a_strTerm)
        {
            Queue<CExecutionItem> output = new Queue<CExecutionItem>();
            Stack<string> operators = new Stack<string>();
            bool bExpectOperand = true;
            int i = 0;
            while (i < a_strTerm.Length)
            {
                char c = a_strTerm[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (bExpectOperand)
                {
                    if (c == '(')
                    {
                        operators.Push("(");
                        i++;
                    }
                    else if (c == '-' || c == '!')
                    {
                        operators.Push(c == '-' ? "NEG" : "!");
                        i++;
                    }
                    else
                    {
                        output.Enqueue(readOperand(a_strTerm, ref i));
                        bExpectOperand = false;
                    }
                    continue;
                }
                if (c == ')')
                {
                    while (operators.Count > 0 && operators.Peek() != "(")
                        output.Enqueue(createOperator(operators.Pop()));
                    if (operators.Count == 0)
                        throw new FormatException("Missing '(' in term: " + a_strTerm);
                    operators.Pop();
                    i++;
                    continue;
                }
                string strOperator = readOperator(a_strTerm, i);
                while (operators.Count > 0 && operators.Peek() != "(" && OPERATOR_PRIORITY[operators.Peek()] >= OPERATOR_PRIORITY[strOperator])
                    output.Enqueue(createOperator(operators.Pop()));
                operators.Push(strOperator);
                i += strOperator.Length;
                bExpectOperand = true;
            }
            if (bExpectOperand)
                throw new FormatException("Missing operand in term: " + a_strTerm);
            while (operators.Count > 0)
            {
                string strOperator = operators.Pop();
                if (strOperator == "(")
                    throw new FormatException("Missing ')' in term: " + a_strTerm);
                output.Enqueue(createOperator(strOperator));
            }
            return output;
        }

        private static CExecutionItem createOperator(string a_strOperator)
        {
            return new CExecutionItem()
            {
                itemType = TItemType.TIT_OPERATOR,
                itemString = a_strOperator,
                operandCount = (a_strOperator == "!" || a_strOperator == "NEG") ? 1 : 2
            };
        }

        private static string readOperator(string a_strTerm, int a_nPos)
        {
            if (a_nPos + 1 < a_strTerm.Length)
            {
                string strTwo = a_strTerm.Substring(a_nPos, 2);
                if (strTwo == "||" || strTwo == "&&" || strTwo == "==" || strTwo == "!=" || strTwo == "<=" || strTwo == ">=")
                    return strTwo;
            }
            string strOne = a_strTerm.Substring(a_nPos, 1);
            if ("+-*/%<>".Contains(strOne))
                return strOne;
            throw new FormatException("Unexpected '" + strOne + "' at " + a_nPos + " in term: " + a_strTerm);
        }

        private static bool isNameChar(char a_c)
        {
            return char.IsLetterOrDigit(a_c) || a_c == '_' || a_c == '.' || a_c == '%';
        }

        private static CExecutionItem readOperand(string a_strTerm, ref int a_nPos)
        {
            char c = a_strTerm[a_nPos];
            int nStart = a_nPos;
            if (c == '&')
            {
                a_nPos++;
                while (a_nPos < a_strTerm.Length && isNameChar(a_strTerm[a_nPos]))
                    a_nPos++;
                return new CExecutionItem() { itemType = TItemType.TIT_VARIABLE, itemString = a_strTerm.Substring(nStart, a_nPos - nStart) };
            }
            if (c == '"' || c == '\'')
            {
                int nEnd = a_strTerm.IndexOf(c, a_nPos + 1);
                if (nEnd < 0)
                    throw new FormatException("Missing closing " + c + " in term: " + a_strTerm);
                a_nPos = nEnd + 1;
                string strText = a_strTerm.Substring(nStart + 1, nEnd - nStart - 1);
                return new CExecutionItem() { itemType = TItemType.TIT_CONSTANT, itemString = strText, itemValue = strText };
            }
            if (char.IsDigit(c) || c == '.')
            {
                while (a_nPos < a_strTerm.Length && (char.IsDigit(a_strTerm[a_nPos]) || a_strTerm[a_nPos] == '.'))
                    a_nPos++;
                string strNumber = a_strTerm.Substring(nStart, a_nPos - nStart);
                return new CExecutionItem() { itemType = TItemType.TIT_CONSTANT, itemString = strNumber, itemValue = double.Parse(strNumber, CultureInfo.InvariantCulture) };
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (a_nPos < a_strTerm.Length && (char.IsLetterOrDigit(a_strTerm[a_nPos]) || a_strTerm[a_nPos] == '_'))
                    a_nPos++;
                string strName = a_strTerm.Substring(nStart, a_nPos - nStart);
                int nOpen = a_nPos;
                while (nOpen < a_strTerm.Length && char.IsWhiteSpace(a_strTerm[nOpen]))
                    nOpen++;
                if (nOpen < a_strTerm.Length && a_strTerm[nOpen] == '(')
                {
                    List<string> parameters = readParameters(a_strTerm, nOpen, out a_nPos);
                    return new CExecutionItem() { itemType = TItemType.TIT_FUNCTION, itemString = strName.ToLowerInvariant(), itemParams = parameters };
                }
                bool bValue;
                if (bool.TryParse(strName, out bValue))
                    return new CExecutionItem() { itemType = TItemType.TIT_CONSTANT, itemString = strName, itemValue = bValue };
                throw new FormatException("Unknown name '" + strName + "' in term: " + a_strTerm);
            }
            throw new FormatException("Unexpected '" + c + "' at " + a_nPos + " in term: " + a_strTerm);
        }

        /// <summary>
        /// The comma separated texts between the bracket at a_nOpen and its partner.
        /// </summary>
        private static List<string> readParameters(string a_strTerm, int a_nOpen, out int a_nEnd)
        {
            List<string> parameters = new List<string>();
            StringBuilder current = new StringBuilder();
            int nDepth = 0;
            char cQuote = '\0';
            for (int i = a_nOpen + 1; i < a_strTerm.Length; i++)
            {
                char c = a_strTerm[i];
                if (cQuote != '\0')
                {
                    if (c == cQuote)
                        cQuote = '\0';
                }
                else if (c == '"' || c == '\'')
                    cQuote = c;
                else if (c == '(')
                    nDepth++;
                else if (c == ')' && nDepth > 0)
                    nDepth--;
                else if (c == ')' || (c == ',' && nDepth == 0))
                {
                    if (c == ')' && parameters.Count == 0 && current.ToString().Trim() == "")
                    {
                        a_nEnd = i + 1;
                        return parameters;
                    }
                    parameters.Add(current.ToString().Trim());
                    current.Clear();
                    if (c == ')')
                    {
                        a_nEnd = i + 1;
                        return parameters;
                    }
                    continue;
                }
                current.Append(c);
            }
            throw new FormatException("Missing ')' in term: " + a_strTerm);
        }

        /// <summary>
        /// Evaluates a term; a_variables holds the value of each variable name it uses.
        /// </summary>
        public static CVariant evaluateTerm(string a_strTerm, Hashtable a_variables)
        {
            Stack<CVariant> stack = new Stack<CVariant>();
            foreach (CExecutionItem item in parseTerm(a_strTerm))
            {
                switch (item.itemType)
                {
                    case TItemType.TIT_CONSTANT:
                        stack.Push(new CVariant(item.itemValue));
                        break;
                    case TItemType.TIT_VARIABLE:
                        if (!a_variables.Contains(item.itemString))
                            throw new ArgumentException("Unknown variable: " + item.itemString);
                        stack.Push(new CVariant(a_variables[item.itemString]));
                        break;
                    case TItemType.TIT_FUNCTION:
                        stack.Push(callFunction(item, a_variables));
                        break;
                    default:
                        CVariant right = stack.Pop();
                        CVariant left = (item.operandCount == 2) ? stack.Pop() : null;
                        stack.Push(applyOperator(item.itemString, left, right));
                        break;
                }
            }
            return stack.Pop();
        }

        private static CVariant applyOperator(string a_strOperator, CVariant a_left, CVariant a_right)
        {
            switch (a_strOperator)
            {
                case "NEG": return new CVariant(-a_right.toDouble());
                case "!": return new CVariant(!a_right.toBool());
                case "||": return new CVariant(a_left.toBool() || a_right.toBool());
                case "&&": return new CVariant(a_left.toBool() && a_right.toBool());
                case "==": return new CVariant(compare(a_left, a_right) == 0);
                case "!=": return new CVariant(compare(a_left, a_right) != 0);
                case "<": return new CVariant(compare(a_left, a_right) < 0);
                case ">": return new CVariant(compare(a_left, a_right) > 0);
                case "<=": return new CVariant(compare(a_left, a_right) <= 0);
                case ">=": return new CVariant(compare(a_left, a_right) >= 0);
                case "+":
                    // Text and anything gives text.
                    if (a_left.oValue is string || a_right.oValue is string)
                        return new CVariant(a_left.toString() + a_right.toString());
                    return new CVariant(a_left.toDouble() + a_right.toDouble());
                case "-": return new CVariant(a_left.toDouble() - a_right.toDouble());
                case "*": return new CVariant(a_left.toDouble() * a_right.toDouble());
                case "/": return new CVariant(a_left.toDouble() / a_right.toDouble());
                default: return new CVariant(a_left.toDouble() % a_right.toDouble());
            }
        }

        /// <summary>
        /// Numbers (and texts that read as numbers, against a number) compare by value, bools as
        /// bools, everything else as text.
        /// </summary>
        private static int compare(CVariant a_left, CVariant a_right)
        {
            double dRight, dLeft;
            if ((a_left.isNumber || a_right.isNumber)
                && double.TryParse(a_left.toString(), NumberStyles.Float, CultureInfo.InvariantCulture, out dLeft)
                && double.TryParse(a_right.toString(), NumberStyles.Float, CultureInfo.InvariantCulture, out dRight))
                return dLeft.CompareTo(dRight);
            if (a_left.oValue is bool || a_right.oValue is bool)
                return a_left.toBool().CompareTo(a_right.toBool());
            return string.CompareOrdinal(a_left.toString(), a_right.toString());
        }

        private static CVariant callFunction(CExecutionItem a_item, Hashtable a_variables)
        {
            List<string> parameters = a_item.itemParams;
            switch (a_item.itemString)
            {
                case "if":
                    checkParameterCount(a_item, 3);
                    // Only the chosen branch is evaluated.
                    return evaluateTerm(evaluateTerm(parameters[0], a_variables).toBool() ? parameters[1] : parameters[2], a_variables);
                case "not":
                    checkParameterCount(a_item, 1);
                    return new CVariant(!evaluateTerm(parameters[0], a_variables).toBool());
                case "abs":
                    checkParameterCount(a_item, 1);
                    return new CVariant(Math.Abs(evaluateTerm(parameters[0], a_variables).toDouble()));
                case "round":
                    checkParameterCount(a_item, 2);
                    return new CVariant(Math.Round(evaluateTerm(parameters[0], a_variables).toDouble(), (int)evaluateTerm(parameters[1], a_variables).toDouble(), MidpointRounding.AwayFromZero));
                case "min":
                case "max":
                    if (parameters.Count == 0)
                        throw new ArgumentException(a_item.itemString + "() needs parameters");
                    double dResult = evaluateTerm(parameters[0], a_variables).toDouble();
                    for (int i = 1; i < parameters.Count; i++)
                    {
                        double dValue = evaluateTerm(parameters[i], a_variables).toDouble();
                        dResult = (a_item.itemString == "min") ? Math.Min(dResult, dValue) : Math.Max(dResult, dValue);
                    }
                    return new CVariant(dResult);
                default:
                    throw new ArgumentException("Unknown function: " + a_item.itemString);
            }
        }

        private static void checkParameterCount(CExecutionItem a_item, int a_nCount)
        {
            if (a_item.itemParams.Count != a_nCount)
                throw new ArgumentException(a_item.itemString + "() needs " + a_nCount + " parameters");
        }
    }
}
