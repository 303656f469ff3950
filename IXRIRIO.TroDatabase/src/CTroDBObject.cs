/*
 * Base for database objects, each of which must report the CTroDatabase it belongs to.
 */
namespace IXRIRIO.TroDatabase
{
    public abstract class CTroDBObject
    {
        public abstract CTroDatabase database
        {
            get;
        }
    }
}
