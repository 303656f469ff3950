/*
 * Acts as an extensible enumeration: each property type is a distinct instance held in a public
 * static readonly field, and instances are told apart only by reference. Reflection links
 * instances and names in both directions. parse finds the field with a given name on a type or its
 * bases, and propertyTypeName searches those fields for the one holding this instance, then caches
 * the name. typeOfProperty maps each instance through the static PROPERTY_TYPES table to the
 * property class that carries its value, and subclasses can replace that lookup by overriding
 * getTypeOfProperty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IXRIRIO.BaseLayoutEngine.DataModel {
    /**
     * NEVER change the order within this class, since the order is important to be able identity
     * a property value when it comes to package exchange!
     * Add a new property type ALWAYS at the end.
     * If ordering would be required, create a second list of property types that contains the types in
     * correct order.
     */
    public class CPropertyType {
        /// <summary>
        /// Being protected, instances can only be created here or in subclasses. The class does not
        /// override Equals or GetHashCode, so equality and dictionary keys rely on object identity.
        /// </summary>
        protected CPropertyType() {
        }

        /// <summary>
        /// Resolves a name to the instance stored in the public field of that exact, case-sensitive
        /// name. It searches a_type first and then each base type, but stops before Object. For
        /// example, parse("Width", typeof(CPropertyType)) returns CPropertyType.Width, while
        /// parse("width", ...) throws. A matching field whose value is not a CPropertyType is
        /// skipped, and the search continues in the base type.
        /// </summary>
        public static CPropertyType parse(string a_strValue, Type a_type) {
            Type type = a_type;
            // GetField without binding flags does not return static fields declared on base
            // classes, so the loop climbs BaseType itself to reach them.
            do {
                FieldInfo field = type.GetField(a_strValue);
                if (field != null) {
                    object value = field.GetValue(null);
                    if (value is CPropertyType) {
                        return value as CPropertyType;
                    }
                }
                // A field found on a subclass is returned before any base field of the same name,
                // so a subclass can shadow a base name.
                type = type.BaseType;
            } while (type != typeof(Object));

            throw new Exception("Unknown PropertyType:" + a_strValue);
        }
        


        #region base element types
        /// <summary>
        /// The field name is the property type's name. parse looks it up, and propertyTypeName and
        /// ToString report it, so renaming a field changes how its values are identified by name.
        /// </summary>
        public static readonly CPropertyType Width = new CPropertyType();

        public static readonly CPropertyType Height = new CPropertyType();
        public static readonly CPropertyType MinWidth = new CPropertyType();
        public static readonly CPropertyType MinHeight = new CPropertyType();
        public static readonly CPropertyType MaxWidth = new CPropertyType();
        public static readonly CPropertyType MaxHeight = new CPropertyType();

        public static readonly CPropertyType LeftMargin = new CPropertyType();
        public static readonly CPropertyType TopMargin = new CPropertyType();
        public static readonly CPropertyType RightMargin = new CPropertyType();
        public static readonly CPropertyType BottomMargin = new CPropertyType();

        public static readonly CPropertyType HorizontalAlignment = new CPropertyType();
        public static readonly CPropertyType VerticalAlignment = new CPropertyType();

        public static readonly CPropertyType IsEnabled = new CPropertyType();
        public static readonly CPropertyType Opacity = new CPropertyType();
        public static readonly CPropertyType ToolTip = new CPropertyType();
        #endregion

        #region text element types

        public static readonly CPropertyType FontSize = new CPropertyType();
        public static readonly CPropertyType FontStyle = new CPropertyType();
        public static readonly CPropertyType FontWeight = new CPropertyType();
        public static readonly CPropertyType Foreground = new CPropertyType();
        public static readonly CPropertyType Background = new CPropertyType();

        public static readonly CPropertyType TextAlignment = new CPropertyType();

        public static readonly CPropertyType TextTrimming = new CPropertyType();
        public static readonly CPropertyType TextWrapping = new CPropertyType();
        #endregion

        #region image element types

        public static readonly CPropertyType Stretch = new CPropertyType();
        public static readonly CPropertyType StretchDirection = new CPropertyType();
   
        #endregion

        #region border element types

        public static readonly CPropertyType BorderBrush = new CPropertyType();
        public static readonly CPropertyType LeftBorderThickness = new CPropertyType();
        public static readonly CPropertyType TopBorderThickness = new CPropertyType();
        public static readonly CPropertyType RightBorderThickness = new CPropertyType();
        public static readonly CPropertyType BottomBorderThickness = new CPropertyType();

        #endregion

        #region table panel

        /// <summary>
        /// Names here start in lowercase, and because parse is case-sensitive, a value must be
        /// spelled rowCount, not RowCount.
        /// </summary>
        public static readonly CPropertyType rowCount = new CPropertyType();
        public static readonly CPropertyType columnCount = new CPropertyType();
        public static readonly CPropertyType columnGridBrush = new CPropertyType();
        public static readonly CPropertyType columnGridThickness = new CPropertyType();
        public static readonly CPropertyType rowGridBrush = new CPropertyType();
        public static readonly CPropertyType rowGridThickness = new CPropertyType();
        #endregion

        #region content control element types
        public static readonly CPropertyType CornerRadius = new CPropertyType();
        
        public static readonly CPropertyType HorizontalContentAlignment = new CPropertyType();
        public static readonly CPropertyType VerticalContentAlignment = new CPropertyType();
        #endregion

        #region scroll viewer element types
        public static readonly CPropertyType HorizontalScrollBarVisibility = new CPropertyType();
        public static readonly CPropertyType VerticalScrollBarVisibility = new CPropertyType();
        
        #endregion

        #region panel element types
        /// <summary>
        /// CProperty.ToString turns the underscore into a dot, so this type prints as
        /// DockPanel.Dock; the field name itself keeps the underscore.
        /// </summary>
        public static readonly CPropertyType DockPanel_Dock = new CPropertyType();


        /// <summary>
        /// Printed as TablePanel.row and TablePanel.column by CProperty.ToString, since the
        /// underscore becomes a dot.
        /// </summary>
        public static readonly CPropertyType TablePanel_row = new CPropertyType();
        public static readonly CPropertyType TablePanel_column = new CPropertyType();

        public static readonly CPropertyType Orientation = new CPropertyType();
        #endregion

        #region list element types

        public static readonly CPropertyType highlight = new CPropertyType();
        #endregion

        #region Shape Layout Element
        public static readonly CPropertyType Fill = new CPropertyType();
        public static readonly CPropertyType Stroke = new CPropertyType();
        public static readonly CPropertyType StrokeThickness = new CPropertyType();
        public static readonly CPropertyType RadiusX = new CPropertyType();
        public static readonly CPropertyType RadiusY = new CPropertyType();
        public static readonly CPropertyType X1 = new CPropertyType();
        public static readonly CPropertyType Y1 = new CPropertyType();
        public static readonly CPropertyType X2 = new CPropertyType();
        public static readonly CPropertyType Y2 = new CPropertyType();

        #endregion


        #region Viewbox Layout Element
        /// <summary>
        /// Like every other field declared in this class, each of these has an entry in
        /// PROPERTY_TYPES mapping it to CProperty.
        /// </summary>
        public static readonly CPropertyType centerX = new CPropertyType();
        public static readonly CPropertyType centerY = new CPropertyType();
        public static readonly CPropertyType innerRadius = new CPropertyType();
        public static readonly CPropertyType outerRadius = new CPropertyType();
        public static readonly CPropertyType needleShrinkFactor = new CPropertyType();

        public static readonly CPropertyType startAngle = new CPropertyType();
        public static readonly CPropertyType endAngle = new CPropertyType();
        public static readonly CPropertyType minValue = new CPropertyType();
        public static readonly CPropertyType maxValue = new CPropertyType();
        public static readonly CPropertyType currentValue = new CPropertyType();
        public static readonly CPropertyType imageCenterX = new CPropertyType();
        public static readonly CPropertyType imageCenterY = new CPropertyType();

        public static readonly CPropertyType innerRadiusBrush = new CPropertyType();
        public static readonly CPropertyType outerRadiusBrush = new CPropertyType();
        public static readonly CPropertyType needleStroke = new CPropertyType();
        public static readonly CPropertyType needleStrokeThickness = new CPropertyType();
        public static readonly CPropertyType largeScaleCount = new CPropertyType();
        public static readonly CPropertyType largeScaleShrinkFactor = new CPropertyType();
        public static readonly CPropertyType smallScaleInnerCount = new CPropertyType();
        public static readonly CPropertyType smallScaleShrinkFactor = new CPropertyType();

        public static readonly CPropertyType limitCurrentValueOnMinMax = new CPropertyType();
        #endregion

        /// <summary>
        /// Declared outside any region, yet PROPERTY_TYPES lists it among the text element types;
        /// the position of an entry in the dictionary has no effect on lookup.
        /// </summary>
        public static readonly CPropertyType TextDecorations = new CPropertyType();

        /*
         * !!!Notice!!! use always a unique name here!!!
         * I know types like "text" or "margin" are just amazing, but changes
         * of basic classes I named such are defenitiv to harsh :D
         */
        public string propertyTypeName {
            // The name is computed on first read and kept in m_strName. If no field holds this
            // instance, the result is null and the search runs again on each read.
            get {
                if (m_strName == null) {
                    findName();
                }
                return m_strName;
            }
        }

        /// <summary>
        /// Scans the public fields of the runtime type, then of each base type up to Object, and
        /// takes the first field whose value is this same reference. For example,
        /// CPropertyType.Orientation yields "Orientation".
        /// </summary>
        private void findName() {
            Type type = this.GetType();
            do {
                var fieldList = type.GetFields();
                foreach (var field in fieldList) {
                    object value = field.GetValue(null);
                    if (value == this) {
                        m_strName = field.Name;
                        return;
                    }
                }
                type = type.BaseType;
            } while (type != typeof(Object));
        }

        /// <summary>
        /// Printing an instance gives its field name, for example "FontSize", which
        /// CProperty.ToString then uses after replacing underscores.
        /// </summary>
        public override string ToString() {
            return propertyTypeName;
        }

        /// <summary>
        /// Delegates to the virtual getTypeOfProperty, so a subclass can supply types for its own
        /// instances.
        /// </summary>
        public Type typeOfProperty {
            get {
                return getTypeOfProperty();
            }
        }

        /// <summary>
        /// Instances without an entry in PROPERTY_TYPES throw InvalidOperationException. An
        /// instance defined in a subclass that does not override this method is one such case.
        /// </summary>
        protected virtual Type getTypeOfProperty() {
            if (PROPERTY_TYPES.ContainsKey(this)) {
                return PROPERTY_TYPES[this];
            } else {
                throw new InvalidOperationException();
            }
        }


        /// <summary>
        /// Cache for propertyTypeName; it stays null until findName finds the field holding this
        /// instance.
        /// </summary>
        private string m_strName;

        /// <summary>
        /// Maps each property type to the property class that holds its value. ToolTip is the one
        /// entry mapped to CLStringProperty; all others map to CProperty. Static initializers run
        /// in textual order, so this table must stay below all the fields it uses as keys; placed
        /// above them, its keys would still be null and building the dictionary would throw.
        /// </summary>
        private static readonly Dictionary<CPropertyType, Type> PROPERTY_TYPES = new Dictionary<CPropertyType, Type>() {
#region base element types
            [Width]=typeof(CProperty), 
            [Height]=typeof(CProperty), 
            [MinWidth]=typeof(CProperty), 
            [MinHeight]=typeof(CProperty), 
            [MaxWidth]=typeof(CProperty), 
            [MaxHeight]=typeof(CProperty), 
            [LeftMargin]=typeof(CProperty), 
            [TopMargin]=typeof(CProperty), 
            [RightMargin]=typeof(CProperty), 
            [BottomMargin]=typeof(CProperty), 
            [HorizontalAlignment]=typeof(CProperty), 
            [VerticalAlignment]=typeof(CProperty), 
            [IsEnabled]=typeof(CProperty), 
            [Opacity]=typeof(CProperty), 
            [ToolTip]=typeof(CLStringProperty),
#endregion
#region text element types
            [FontSize]=typeof(CProperty), 
            [FontStyle]=typeof(CProperty), 
            [FontWeight]=typeof(CProperty), 
            [Foreground]=typeof(CProperty), 
            [Background]=typeof(CProperty), 
            [TextAlignment]=typeof(CProperty),
            [TextDecorations] =typeof(CProperty),
            [TextTrimming] =typeof(CProperty),
            [TextWrapping]=typeof(CProperty),
#endregion
#region image element types
            [Stretch]=typeof(CProperty), 
            [StretchDirection]=typeof(CProperty), 
#endregion
#region border element types
            [BorderBrush]=typeof(CProperty), 
            [LeftBorderThickness]=typeof(CProperty), 
            [TopBorderThickness]=typeof(CProperty), 
            [RightBorderThickness]=typeof(CProperty), 
            [BottomBorderThickness]=typeof(CProperty),
#endregion
#region table panel
            [rowCount] = typeof(CProperty),
            [columnCount] = typeof(CProperty),
            [columnGridBrush] = typeof(CProperty),
            [columnGridThickness] = typeof(CProperty),
            [rowGridBrush] = typeof(CProperty),
            [rowGridThickness] = typeof(CProperty),
#endregion
#region content control element types
            [CornerRadius]=typeof(CProperty),
            [HorizontalContentAlignment]=typeof(CProperty), 
            [VerticalContentAlignment]=typeof(CProperty),
#endregion
#region scroll viewer element types
            [HorizontalScrollBarVisibility]=typeof(CProperty), 
            [VerticalScrollBarVisibility]=typeof(CProperty),
#endregion
#region panel element types
            [DockPanel_Dock]=typeof(CProperty), 
            
           
            [TablePanel_row]=typeof(CProperty), 
            [TablePanel_column]=typeof(CProperty), 
            [Orientation]=typeof(CProperty), 
#endregion
#region list element types
            [highlight]=typeof(CProperty), 
#endregion
#region Shape Layout Types
            [Fill] = typeof(CProperty),
            [Stroke] = typeof(CProperty),
            [StrokeThickness] = typeof(CProperty),
            [RadiusX] = typeof(CProperty),
            [RadiusY] = typeof(CProperty),
            [X1] = typeof(CProperty),
            [Y1] = typeof(CProperty),
            [X2] = typeof(CProperty),
            [Y2] = typeof(CProperty),
#endregion
#region Viewbox Types
            [centerX] = typeof(CProperty),
            [centerY] = typeof(CProperty),
            [innerRadius] = typeof(CProperty),
            [outerRadius] = typeof(CProperty),
            [needleShrinkFactor] = typeof(CProperty),
            [startAngle] = typeof(CProperty),
            [endAngle] = typeof(CProperty),
            [minValue] = typeof(CProperty),
            [maxValue] = typeof(CProperty),
            [currentValue] = typeof(CProperty),
            [imageCenterX] = typeof(CProperty),
            [imageCenterY] = typeof(CProperty),

            [innerRadiusBrush] = typeof(CProperty),
            [outerRadiusBrush] = typeof(CProperty),
            [needleStroke] = typeof(CProperty),
            [needleStrokeThickness] = typeof(CProperty),
            [largeScaleCount] = typeof(CProperty),
            [largeScaleShrinkFactor] = typeof(CProperty),
            [smallScaleInnerCount] = typeof(CProperty),
            [smallScaleShrinkFactor] = typeof(CProperty),
            [limitCurrentValueOnMinMax] = typeof(CProperty)

#endregion
        };

    }
}
