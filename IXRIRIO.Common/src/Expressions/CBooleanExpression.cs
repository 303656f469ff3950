using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.Common.Expressions
{
    /// <summary>
    /// CBooleanExpression represents a boolean expression and is used to compare and 
    /// add parameters and values for this comparison.
    /// 
    /// With CBooleanExpression.parse a string is parsed and converted to and expression tree. 
    /// Parse sets a logical operator hierarchy for the resulting tree and throws an exception for syntax errors.
    /// 
    /// With CBooleanExpression.merge two expressions are connected by an || operator. 
    /// 
    /// resolve resolves the local expression by the very simple logical resolve rules. with expression resolvers parameters 
    /// in the expression like e.g. sensorData.left may be substituted by the current value of that parameter.
    /// resolve may change the expression hierarchy
    /// </summary>
    [DebuggerDisplay("{stringValue}")]
    public class CBooleanExpression
    {
        /// <summary>
        /// CBooleanExpression.EEvaluationDirection defines the evaluation direction for the parse method.
        /// This will give substitued results for the literal representation of the tree, but with no difference in the resulting value.
        /// Example: 
        /// EEvaluationDirection.LeftToRight
        /// "(a || b || c)" => "((a || b)|| c)"
        /// "(a && b && c && d)" => "((((a && b)&& c)&& d)"
        /// 
        /// EEvaluationDirection.RightToLeft
        /// "(a || b || c)" => "(a || (b || c))"
        /// "(a && b && c && d)" => "(a && (b && (c && d)))"
        /// </summary>
        public enum EEvaluationDirection
        {
            LeftToRight,
            RightToLeft
        }
	
        /// <summary>
        /// gets the inner operator
        /// </summary>
        public string expressionOperator { get; private set; }

        /// <summary>
        /// gets the left subexpression
        /// </summary>
        public CBooleanExpression leftExpression { get; private set; }

        /// <summary>
        /// gets the right subexpression
        /// </summary>
        public CBooleanExpression rightExpression { get; private set; }

        /// <summary>
        /// gets a bool indicating if this expression represents a single expression
        /// </summary>
        public bool isSingleExpression { get; private set; }

        /// <summary>
        /// gets the string representation of the expression
        /// </summary>
        public string stringValue { get; internal set; }

        /// <summary>
        /// gets the actual/resolved string representation of the expression
        /// </summary>
        public string resolvedStringValue { get; internal set; }

        /// <summary>
        /// gets the bool value of the expression
        /// </summary>
        public bool? boolValue { get; internal set; }
	

        /// <summary>
        /// The order of this list is the priority order used by parse: "||" is tried before
        /// "&amp;&amp;", so "||" ends up at the top of the tree and binds loosest.
        /// </summary>
        private static List<string> m_logicOperators = new List<string>() { "||", "&&" };
        /// <summary>
        /// Two-character operators come before "&lt;" and "&gt;" so that, when parse tries them in
        /// order, "a&gt;=b" splits at "&gt;=" rather than at "&gt;".
        /// </summary>
        private static List<string> m_mathematicOperators = new List<string>() { "==", ">=", "<=", "!=", "<", ">" };

        /// <summary>
        /// creates a CBooleanExpression containing a left expression, a right expression and the inner logical operator
        /// </summary>
        /// <param name="a_leftExpression">left side of the boolean expression</param>
        /// <param name="a_operator">operator in the middle of the expression</param>
        /// <param name="a_rightExpression">right side of the boolean expression</param>
        private CBooleanExpression(CBooleanExpression a_leftExpression, string a_operator, CBooleanExpression a_rightExpression)
        {
            // A composite node always has both children and an operator, and resolve relies on
            // this when it descends into the children.
            if (a_operator == null || a_leftExpression == null || a_rightExpression == null)
            {
                throw new ArgumentNullException("Argument shall not be null!");
            }
            this.leftExpression = a_leftExpression;
            this.expressionOperator = a_operator;
            this.rightExpression = a_rightExpression;
            // The text is rebuilt from the children and wrapped in braces, so a parsed "a||b&&c"
            // reads "(a||(b&&c))".
            this.stringValue = string.Format("({0}{1}{2})", this.leftExpression.stringValue, this.expressionOperator, this.rightExpression.stringValue);
        }

        /// <summary>
        /// creates a single CBooleanExpression without logical operators
        /// </summary>
        /// <param name="a_stringValue">the string value of the boolean expression</param>
        private CBooleanExpression(string a_stringValue)
        {
            // A leaf must never hold "||" or "&&". Comparison operators are allowed here, so a
            // leaf such as "x<3" can still be built when no split applied.
            foreach (string operand in m_logicOperators)
            {
                if (a_stringValue.Contains(operand))
                {
                    throw new ArgumentException("The argument contains logical operators and is not a valid single booleanExpression!");
                }
            }
            this.leftExpression = null;
            this.rightExpression = null;
            this.isSingleExpression = true;
            this.stringValue = a_stringValue;
        }

        /// <summary>
        /// merges two expression by the || operator.
        /// </summary>
        /// <param name="a_firstBooleanExpression">first string expression</param>
        /// <param name="a_secondBooleanExpression">second string expression</param>
        /// <returns>the merged boolean expression</returns>
        public static CBooleanExpression merge(CBooleanExpression a_firstBooleanExpression, CBooleanExpression a_secondBooleanExpression)
        {
            if (a_firstBooleanExpression == null && a_secondBooleanExpression == null)
            {
                return null;
            }
            if (a_firstBooleanExpression == null)
            {
                return a_secondBooleanExpression;
            }
            if (a_secondBooleanExpression == null)
            {
                return a_firstBooleanExpression;
            }
            return a_firstBooleanExpression.merge(a_secondBooleanExpression);
        }

        /// <summary>
        /// merges two expression by the || operator.
        /// </summary>
        /// <param name="a_booleanExpression">expression which should be merged with this expression.</param>
        /// <returns>the merged boolean expression</returns>
        public CBooleanExpression merge(CBooleanExpression a_booleanExpression)
        {
            if (a_booleanExpression == null)
            {
                return this;
            }
            // Containment is a plain substring test. Merging "a" into "(a||b)" returns
            // "(a||b)", and text already present is never added twice.
            if (this.stringValue.Contains(a_booleanExpression.stringValue))
            {
                return this;
            }
            if (a_booleanExpression.stringValue.Contains(this.stringValue))
            {
                return a_booleanExpression;
            }
            return CBooleanExpression.parse(string.Format("({0})||({1})", this.stringValue, a_booleanExpression.stringValue));
        }

        /// <summary>
        /// parses a given logical expression to a tree of CBooleanExpression.
        /// The highest level of the tree is the logical operator with lowest priority
        /// </summary>
        /// <param name="a_parseString">the logical booleanExpression</param>
        /// <returns>the CBooleanExpression representing a tree of all terms</returns>
        [DebuggerStepThrough]
        public static CBooleanExpression parse(string a_parseString)
        {
            return parse(a_parseString, CBooleanExpression.EEvaluationDirection.LeftToRight);
        }

        /// <summary>
        /// parses a given logical expression to a tree of CBooleanExpression.
        /// The highest level of the tree is the logical operator with lowest priority
        /// </summary>
        /// <param name="a_parseString">the logical booleanExpression</param>
        /// <param name="a_evaluationDirection">the logical evaluationDirection</param>
        public static CBooleanExpression parse(string a_parseString, CBooleanExpression.EEvaluationDirection a_evaluationDirection)
        {
            // All spaces are removed first, so "a || b" and "a||b" give the same tree, and spaces
            // inside operands are lost too.
            string tmpParseString = a_parseString.Replace(" ", "");
            IEnumerable<string> operand = m_logicOperators.Concat(m_mathematicOperators);
            // Splitting on every operator exposes empty operands. For example, "a||||b" gives an
            // empty piece, and "a||()" gives "()"; both are rejected before any tree is built.
            var operationSplit = tmpParseString.Split(operand.ToArray(), StringSplitOptions.None);
            foreach (string split in operationSplit)
            {
                if (string.IsNullOrEmpty(split) || split == "()")
                {
                    throw new ArgumentException("The expression is not a valid boolean expression!");
                }
            }
            // Fully wrapped braces are stripped here, so "((a&&b))" becomes the single part "a&&b"
            // before the operator search.
            string[] braceStrings = CBooleanExpression.splitToCompleteBraces(tmpParseString);
            // Logic operators are searched before comparisons, so the loosest binding operator
            // becomes the root. A null result means the operator was not found outside braces.
            foreach (string logicOperandsFirst in m_logicOperators)
            {
                CBooleanExpression builtExpression = createBooleanExpression(braceStrings, logicOperandsFirst, a_evaluationDirection);
                if (builtExpression != null)
                {
                    return builtExpression;
                }
            }
            foreach (string mathOperandsFirst in m_mathematicOperators)
            {
                CBooleanExpression builtExpression = createBooleanExpression(braceStrings, mathOperandsFirst, a_evaluationDirection);
                if (builtExpression != null)
                {
                    return builtExpression;
                }
            }

            // No operator was found at top level, so whatever remains becomes a leaf and the brace
            // parts are joined back together.
            return new CBooleanExpression(string.Join("", braceStrings));
        }

        /// <summary>
        /// resolves the current booleanExpression by definition of use rules
        /// </summary>
        [DebuggerStepThrough]
        public void resolve()
        {
            this.resolve(null);
        }

        /// <summary>
        /// resolves the current booleanExpression by definition of use rules
        /// </summary>
        public void resolve(IList<IBooleanExpressionResolver> a_expressionResolvers)
        {
            // The value is cleared on every call, so a tree can be resolved again with fresh
            // resolver values.
            this.boolValue = null;
            if (this.isSingleExpression && this.leftExpression == null && this.rightExpression == null)
            {
                bool tmpBool;
                // The literal "true" or "false" (in any case) is resolved directly and never
                // reaches a resolver.
                if (bool.TryParse(this.stringValue, out tmpBool))
                {
                    this.resolvedStringValue = tmpBool.ToString();
                    this.boolValue = tmpBool;
                    return;
                }
                if (a_expressionResolvers != null)
                {
                    // Only the first resolver whose key appears anywhere in the leaf text is used.
                    // Resolvers are matched by substring, so list order decides between
                    // overlapping keys.
                    var resolver = a_expressionResolvers.FirstOrDefault(expressionResolver => this.stringValue.Contains(expressionResolver.key));
                    if(resolver != null)
                    { 
                        this.resolvedStringValue = this.stringValue;
                        resolver.resolve(this);
                        return;
                    }
                    else
                    {
                        this.resolvedStringValue = this.stringValue;
                    }
                }
                else
                {
                    this.resolvedStringValue = this.stringValue;
                }
                return;
            }
            // Children are resolved first because each rule below depends on their boolValue.
            this.leftExpression.resolve(a_expressionResolvers);
            this.rightExpression.resolve(a_expressionResolvers);

            // When both sides are known, the result is computed directly. Comparisons other than
            // "==" and "!=" between two bool results throw here.
            if (this.leftExpression.boolValue != null && this.rightExpression.boolValue != null)
            {
                switch (this.expressionOperator)
                {
                    case "&&":
                        this.boolValue = (this.leftExpression.boolValue.Value && this.rightExpression.boolValue.Value);
                        break;
                    case "||":
                        this.boolValue = (this.leftExpression.boolValue.Value || this.rightExpression.boolValue.Value);
                        break;
                    case "==":
                        this.boolValue = (this.leftExpression.boolValue.Value == this.rightExpression.boolValue.Value);
                        break;
                    case "!=":
                        this.boolValue = (this.leftExpression.boolValue.Value != this.rightExpression.boolValue.Value);
                        break;
                    default:
                        throw new ArgumentException(string.Format("The operator '{0}' is not supported!", this.expressionOperator));
                }
                this.resolvedStringValue = this.boolValue.Value.ToString();
            }
            else if (((this.leftExpression.boolValue != null && !this.leftExpression.boolValue.Value) ||
                (this.rightExpression.boolValue != null && !this.rightExpression.boolValue.Value)) &&
                this.expressionOperator == "&&")
            {
                this.boolValue = false;
                this.resolvedStringValue = this.boolValue.Value.ToString();
            }
            else if ((this.leftExpression.boolValue != null && this.leftExpression.boolValue.Value &&
                this.rightExpression.boolValue == null) && this.expressionOperator == "&&")
            {
                this.resolvedStringValue = this.rightExpression.resolvedStringValue;
                this.stringValue = this.rightExpression.stringValue;
                this.leftExpression = this.rightExpression.leftExpression;
                this.expressionOperator = this.rightExpression.expressionOperator;
                this.isSingleExpression = this.rightExpression.isSingleExpression;
                this.boolValue = this.rightExpression.boolValue;
                this.rightExpression = this.rightExpression.rightExpression;
            }
            else if ((this.rightExpression.boolValue != null && this.rightExpression.boolValue.Value &&
                this.leftExpression.boolValue == null) && this.expressionOperator == "&&")
            {
                this.resolvedStringValue = this.leftExpression.resolvedStringValue;
                this.stringValue = this.leftExpression.stringValue;
                this.rightExpression = this.leftExpression.rightExpression;
                this.expressionOperator = this.leftExpression.expressionOperator;
                this.isSingleExpression = this.leftExpression.isSingleExpression;
                this.boolValue = this.leftExpression.boolValue;
                this.leftExpression = this.leftExpression.leftExpression;
            }
            else if ((this.leftExpression.boolValue != null && !this.leftExpression.boolValue.Value &&
                this.rightExpression.boolValue == null) && this.expressionOperator == "||")
            {
                this.resolvedStringValue = this.rightExpression.resolvedStringValue;
                this.stringValue = this.rightExpression.stringValue;
                this.leftExpression = this.rightExpression.leftExpression;
                this.expressionOperator = this.rightExpression.expressionOperator;
                this.isSingleExpression = this.rightExpression.isSingleExpression;
                this.boolValue = this.rightExpression.boolValue;
                this.rightExpression = this.rightExpression.rightExpression;
            }
            else if ((this.rightExpression.boolValue != null && !this.rightExpression.boolValue.Value &&
                this.leftExpression.boolValue == null) && this.expressionOperator == "||")
            {
                this.resolvedStringValue = this.leftExpression.resolvedStringValue;
                this.stringValue = this.leftExpression.stringValue;
                this.rightExpression = this.leftExpression.rightExpression;
                this.expressionOperator = this.leftExpression.expressionOperator;
                this.isSingleExpression = this.leftExpression.isSingleExpression;
                this.boolValue = this.leftExpression.boolValue;
                this.leftExpression = this.leftExpression.leftExpression;
            }
            else if (((this.leftExpression.boolValue != null && this.leftExpression.boolValue.Value) ||
                (this.rightExpression.boolValue != null && this.rightExpression.boolValue.Value)) &&
                this.expressionOperator == "||")
            {
                this.boolValue = true;
                this.resolvedStringValue =  this.boolValue.Value.ToString();
            }
            else if (m_mathematicOperators.Contains(this.expressionOperator))
            {
                if (a_expressionResolvers != null)
                {
                    foreach (IBooleanExpressionResolver resolver in a_expressionResolvers)
                    {
                        if (this.leftExpression.stringValue.Contains(resolver.key) || this.rightExpression.stringValue.Contains(resolver.key))
                        {
                            resolver.resolve(this);
                        }
                    }
                }

                // The fallback compares only operands that parse as floats, using the invariant culture.
                // For example, "3<5" gives true, while "x<5" stays unresolved.
                if (this.boolValue == null)
                {
                    float leftFloat;
                    float rightFloat;
                    if (float.TryParse(this.leftExpression.stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out leftFloat) &&
                        float.TryParse(this.rightExpression.stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out rightFloat))
                    {
                        this.boolValue = resolveMathematicalExpression(leftFloat, rightFloat, this.expressionOperator);
                        this.resolvedStringValue = this.boolValue.Value.ToString();
                    }
                }
            }
            // An unresolved composite node rebuilds both texts, so the output still reflects any
            // branch removed by the collapses above.
            if (this.boolValue == null && !this.isSingleExpression)
            {
                this.stringValue = string.Format("({0}{1}{2})", this.leftExpression.stringValue, this.expressionOperator, this.rightExpression.stringValue);
                this.resolvedStringValue = string.Format("({0}{1}{2})", this.leftExpression.resolvedStringValue, this.expressionOperator, this.rightExpression.resolvedStringValue);
            }
        }

        /// <summary>
        /// Compares two floats with one of the six comparison operators and throws on any other
        /// operator.
        /// </summary>
        public static bool resolveMathematicalExpression(float a_leftVariable, float a_rightVariable, string a_operator)
        {
            switch (a_operator)
            {
                case "==":
                    return a_leftVariable == a_rightVariable;
                case ">=":
                    return a_leftVariable >= a_rightVariable;
                case "<=":
                    return a_leftVariable <= a_rightVariable;
                case "!=":
                    return a_leftVariable != a_rightVariable;
                case "<":
                    return a_leftVariable < a_rightVariable;
                case ">":
                    return a_leftVariable > a_rightVariable;
            }
            throw new ArgumentException(string.Format("The operator '{0}' is not supported!", a_operator));
        }

        /// <summary>
        /// splits a given string to parts of strings represented by complete braces.
        /// E.g. "(b)" to "(b)" or "(a || b || c)" to "(a", "||", "b", "||", "c)" or 
        /// "((a && b && c)) && d" to "(a && b && c)", "&&", "d"
        /// </summary>
        /// <param name="a_parseString">the string to split</param>
        /// <returns>an array of parts of strings represented by complete braces</returns>
        private static string[] splitToCompleteBraces(string a_parseString)
        {
            List<string> parts = new List<string>();
            int indexOfOpenBrace = -1;
            string restStringToSplit = a_parseString;
            do
            {
                indexOfOpenBrace = restStringToSplit.IndexOf("(");
                if (indexOfOpenBrace > -1)
                {                   
                    if (indexOfOpenBrace > 0)
                    {
                        parts.Add(restStringToSplit.Substring(0, indexOfOpenBrace));
                    }
                    char[] splitChars = restStringToSplit.ToCharArray();
                    int braceVal = 0;
                    // The depth counter starts at the first "(" and returns to zero at its
                    // matching ")".
                    for (int i = indexOfOpenBrace;i < splitChars.Length;i++)
                    {
                        if (splitChars[i] == '(')
                        {
                            braceVal++;
                        }
                        if (splitChars[i] == ')')
                        {
                            braceVal--;
                        }

                        if (braceVal == 0)
                        {
                            // When the matching brace closes the whole rest of the string, only
                            // the outer pair is dropped and the loop scans the inner text again.
                            if ((indexOfOpenBrace == 0) && ((i - indexOfOpenBrace + 1) == restStringToSplit.Length))
                            {                            
                                restStringToSplit = restStringToSplit.Substring(1, restStringToSplit.Length - 2);
                                break;
                            }
                            else
                            {
                                parts.Add(restStringToSplit.Substring(indexOfOpenBrace, (i - indexOfOpenBrace) + 1));                            
                                if (restStringToSplit.Length > (i + 1))
                                {
                                    restStringToSplit = restStringToSplit.Substring(i + 1);                          
                                }
                                else
                                {
                                    restStringToSplit = string.Empty;
                                }
                                break;
                            }
                        }
                    }
                    // A depth still above zero at the end of the string means a "(" was never
                    // closed.
                    if(braceVal != 0)
                    {
                        throw new ArgumentException("The expression has more open braces than closing braces!");
                    }
                }
                else
                {
                    // With no "(" left, any remaining ")" has no partner.
                    if(restStringToSplit.Contains(")"))
                    {
                        throw new ArgumentException("The expression has more closing braces than operning braces!");
                    }
                    if (!string.IsNullOrEmpty(restStringToSplit))
                    {
                        parts.Add(restStringToSplit);                        
                    }
                }
            } while (indexOfOpenBrace > -1);

            return parts.ToArray();
        }

        /// <summary>
        /// creates a CBooleanExpression out of an array of symbols and a given logical operator
        /// </summary>
        /// <param name="a_partsOfBooleanExpression">parts of the expression to create a CBooleanExpression</param>
        /// <param name="a_operand">operand to find to split this symbol array</param>
        /// <param name="a_evaluationDirection">evaluation direction for the parse method. For more info see EEvaluationDirection </param>
        /// <returns>the CBooleanExpression created out of the symbols</returns>
        private static CBooleanExpression createBooleanExpression(string[] a_partsOfBooleanExpression, string a_operand, CBooleanExpression.EEvaluationDirection a_evaluationDirection)
        {
            string leftStringExpression = string.Empty;
            string rightStringExpression = string.Empty;
            bool isRightExpression = false;
            for (int i = 0; i < a_partsOfBooleanExpression.Length; i++)
            {
                if (!a_partsOfBooleanExpression[i].StartsWith("(")
                    && a_partsOfBooleanExpression[i].Contains(a_operand) && string.IsNullOrEmpty(rightStringExpression))
                {
                    string[] operandString = a_partsOfBooleanExpression[i].Split(new string[] { a_operand }, StringSplitOptions.None);

                    if (a_evaluationDirection == CBooleanExpression.EEvaluationDirection.LeftToRight)
                    {
                        // Left to right: every operand except the last joins the left side, so
                        // "a||b||c" becomes "a||b" and "c". Empty pieces are skipped.
                        int j = 0;
                        for (; j < operandString.Length - 1; j++)
                        {
                            if (!string.IsNullOrEmpty(operandString[j]))
                            {
                                if (j > 0 && !string.IsNullOrEmpty(leftStringExpression))
                                {
                                    leftStringExpression = leftStringExpression + a_operand;
                                }
                                leftStringExpression = leftStringExpression + operandString[j];
                            }
                        }
                        rightStringExpression += operandString[j];
                    }
                    if (a_evaluationDirection == CBooleanExpression.EEvaluationDirection.RightToLeft)
                    {
                        // Right to left: the first operand forms the left side and the rest are
                        // rejoined, so "a||b||c" becomes "a" and "b||c".
                        leftStringExpression += operandString[0];
                        for (int j = 1; j < operandString.Length; j++)
                        {
                            if (!string.IsNullOrEmpty(operandString[j]) || j == operandString.Length - 1)
                            {
                                if (!string.IsNullOrEmpty(rightStringExpression))
                                {
                                    rightStringExpression = rightStringExpression + a_operand;
                                }

                                rightStringExpression = rightStringExpression + operandString[j];
                            }
                        }
                    }
                    isRightExpression = true;
                }
                else if (!isRightExpression)
                {
                    leftStringExpression += a_partsOfBooleanExpression[i];
                }
                else
                {
                    rightStringExpression += a_partsOfBooleanExpression[i];
                }
            }
            if (!string.IsNullOrEmpty(leftStringExpression) && !string.IsNullOrEmpty(rightStringExpression))
            {
                return new CBooleanExpression(parse(leftStringExpression, a_evaluationDirection), a_operand,
                    parse(rightStringExpression, a_evaluationDirection));
            }
            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
