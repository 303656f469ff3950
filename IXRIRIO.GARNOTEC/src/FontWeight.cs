/*
 * Three font weight levels: thin, normal and bold.
 */
namespace IXRIRIO.GARNOTEC
{
    public enum FontWeight
    {
        Thin,
        Normal,
        Bold
    }
}
