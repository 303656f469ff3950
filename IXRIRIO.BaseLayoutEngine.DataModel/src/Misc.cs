/*
 * Declares three enums; each has None as its first member, so a field of any of them that is never
 * assigned reads None.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel {
    public enum ConditionType {
        None,
        Normal,
        Visiblity
    }

    public enum IfType {
        None,
        If,
        IfNot
    }

    public enum ElseType {
        None,
        Hide,
        Collapse
    }
}
