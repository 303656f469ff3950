/*
 * Lists item kinds; UNKNOWN has value zero, so it is the enum's default.
 */
namespace IXRIRIO.PrUtils
{
    public enum PrItemTypes
    {
        UNKNOWN,
        DIRECTORY,
        IMAGE,
        SEPARATOR_TEXT,
        SEPARATOR_ENDE,
        PARAMETER,
        NEW_PAGE,
        NEW_LINE,
    }
}
