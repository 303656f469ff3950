namespace IXRIRIO.Common.Expressions
{
    /// <summary>
    /// Resolves the leaves of a CBooleanExpression that contain its key.
    /// </summary>
    public interface IBooleanExpressionResolver
    {
        string key { get; }

        void resolve(CBooleanExpression a_booleanExpression);
    }
}
