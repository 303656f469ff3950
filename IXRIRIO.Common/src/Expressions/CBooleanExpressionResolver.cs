namespace IXRIRIO.Common.Expressions
{    
    /// <summary>
    /// Base class for resolvers. Subclasses can write the results of an expression only through the
    /// protected setters, because those properties are internal.
    /// </summary>
    public abstract class CBooleanExpressionResolver : IBooleanExpressionResolver
    {
        /// <summary>
        /// gets the key value, which if it is contained in the expression makes this resolver respond
        /// </summary>
        public abstract string key { get; }

        /// <summary>
        /// resolves the given boolean expression by setting boolValue and/or resolvedStringValue
        /// </summary>
        /// <param name="a_booleanExpression">boolean expression by setting boolValue and/or resolvedStringValue</param>
        public abstract void resolve(CBooleanExpression a_booleanExpression);

        /// <summary>
        /// sets the boolValue of the given boolean expression.
        /// </summary>
        /// <param name="a_booleanExpression">boolean expression to set boolValue</param>
        /// <param name="a_value">the bool value to be set</param>
        protected void setBoolValue(CBooleanExpression a_booleanExpression, bool a_value)
        {
            a_booleanExpression.boolValue = a_value;
        }

        /// <summary>
        /// sets the resolvedStringValue of the given boolean expression.
        /// </summary>
        /// <param name="a_booleanExpression">boolean expression to set resolvedStringValue</param>
        /// <param name="a_value">the string value to be set</param>
        protected void setResolvedStringValue(CBooleanExpression a_booleanExpression, string a_value)
        {
            a_booleanExpression.resolvedStringValue = a_value;
        }
    }
}
