/*
 * Keeps a reference to a CBooleanTreePermissionExpression, finds the database through that
 * expression's parent, and prints as "&UserLevel".
 */
namespace IXRIRIO.TroDatabase
{
    public class CUserLevelLink : CTroDBObject
    {
        CBooleanTreePermissionExpression m_parent;
        public override CTroDatabase database
        {
            get
            {
                return m_parent.parent;
            }
        }

        public CUserLevelLink(CBooleanTreePermissionExpression a_parent)
        {
            m_parent = a_parent;
        }

        public override string ToString()
        {
            return "&UserLevel";
        }
    }
}
