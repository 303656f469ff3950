
/*
 * Holds one permission value of a tree node in one of three forms: an integer range, a boolean
 * expression, or a function call. permissionKind says which one is set. parse picks the form from
 * the token text, and ToString, saveToken and Equals turn the active form back into text. Equality
 * and hashing both go through ToString, so two permissions are equal exactly when their text
 * matches.
 */
namespace IXRIRIO.TroDatabase
{
    public class CTreeNodePermission : CTroDBObject
    {
        public override CTroDatabase database
        {
            get
            {
                return parent;
            }
        }
        #region constructors, destructor

        /// <summary>
        /// A new permission defaults to an empty-constructed INT_RANGE. The other two forms are
        /// null.
        /// </summary>
        public CTreeNodePermission(CTroDatabase a_parent)
        {
            this.permissionKind = CTreeNodePermission.PermissionKind.INT_RANGE;
            this.intRange = new CIntRange(a_parent);
            this.booleanExpression = null;
            this.functionCall = null;
            this.parent = a_parent;
        }

        /// <summary>
        /// Only the member for the current kind is rebuilt; the others stay null. A kind outside
        /// the three named values throws NotSupportedException.
        /// </summary>
        public  CTreeNodePermission(CTreeNodePermission a_treeNodePermissionToCopy)
        {
            parent = a_treeNodePermissionToCopy.parent;
            this.permissionKind = a_treeNodePermissionToCopy.permissionKind;
            switch (this.permissionKind)
            {
                case CTreeNodePermission.PermissionKind.INT_RANGE:
                    this.intRange = new CIntRange(a_treeNodePermissionToCopy.intRange);
                    break;
                case CTreeNodePermission.PermissionKind.BOOLEAN_EXPRESSION:
                    this.booleanExpression = new CBooleanTreePermissionExpression(a_treeNodePermissionToCopy.booleanExpression);
                    break;
                case PermissionKind.FUNCTION_CALL:
                    this.functionCall = new CFunctionDesc(a_treeNodePermissionToCopy.functionCall);
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }

        public CTreeNodePermission(string a_strToken, CLanguageTable a_LanguageTable)
        {
            this.parent = a_LanguageTable.parent;
            parse(a_strToken, a_LanguageTable);
        }

        /// <summary>
        /// Clears all three forms first, so exactly one is set afterwards. The "=" test runs before
        /// the "&amp;" test, so a token that starts with "=" and also contains "&amp;" becomes a
        /// function call. Any other token without "&amp;" goes to CIntRange.
        /// </summary>
        public void parse(string a_strToken, CLanguageTable a_LanguageTable)
        {
            this.parent = a_LanguageTable.parent;
            this.intRange = null;
            this.booleanExpression = null;
            this.functionCall = null;
            if (a_strToken.StartsWith("="))
            {
                permissionKind = PermissionKind.FUNCTION_CALL;
                functionCall = CFunctionDesc.getFunctionDesc(a_strToken, a_LanguageTable, false);
            }
            else if (a_strToken.Contains("&"))
            {
                permissionKind = PermissionKind.BOOLEAN_EXPRESSION;
                booleanExpression = new CBooleanTreePermissionExpression(a_strToken, parent);
            }
            else
            {
                permissionKind = PermissionKind.INT_RANGE;
                intRange = new CIntRange(parent, a_strToken);
            }
        }
        #endregion

        #region enums

        public enum PermissionKind
        {
            INT_RANGE = 0,
            BOOLEAN_EXPRESSION = 1,
            FUNCTION_CALL = 2,
        }

        #endregion

        #region Properties

        public CTroDatabase parent { get; private set; }

        public PermissionKind permissionKind { get; set; }

        public CIntRange intRange { get; set; }

        public CBooleanTreePermissionExpression booleanExpression { get; set; }

        public CFunctionDesc functionCall { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// A null member for the active kind gives "" instead of throwing. Two permissions of
        /// different kinds that are both unset therefore have the same text.
        /// </summary>
        public override string ToString()
        {
            switch (this.permissionKind)
            {
                case CTreeNodePermission.PermissionKind.INT_RANGE:
                    if (this.intRange == null)
                    {
                        return "";
                    }
                    return this.intRange.ToString();
                case CTreeNodePermission.PermissionKind.BOOLEAN_EXPRESSION:
                    if (this.booleanExpression == null)
                    {
                        return "";
                    }
                    return this.booleanExpression.ToString();
                case CTreeNodePermission.PermissionKind.FUNCTION_CALL:
                    if (this.functionCall == null)
                    {
                        return "";
                    }
                    else
                    {
                        return this.functionCall.ToString();
                    }
                default:
                    throw new System.InvalidOperationException();
            }
        }

        //Um die Equalstests zu vereinfachen
        public override bool Equals(object obj)
        {
            if (!(obj is CTreeNodePermission))
            {
                return false;
            }
            return this.ToString() == obj.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
        #endregion

        /// <summary>
        /// Only function calls need the language table when written out; the range and expression
        /// forms write their plain text.
        /// </summary>
        internal string saveToken(CLanguageTable a_LanguageTable)
        {
            switch (this.permissionKind)
            {
                case CTreeNodePermission.PermissionKind.INT_RANGE:
                    return this.intRange.ToString();
                case PermissionKind.BOOLEAN_EXPRESSION:
                    return this.booleanExpression.ToString();
                case PermissionKind.FUNCTION_CALL:
                    return this.functionCall.saveTolken(a_LanguageTable);
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
