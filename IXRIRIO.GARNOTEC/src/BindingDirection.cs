/*
 * Directions a binding carries values in: source to target, target to source, or both.
 */
namespace IXRIRIO.GARNOTEC
{
    public enum BindingDirection
    {
        SourceToTarget,
        TargetToSource,
        Both
    }
}
