/*
 * Defines an extendable set of layout entry kinds as static instances and answers questions about
 * each kind. Names map to instances through parse and isDefined, and instances map back to names
 * through entryTypeName and ToString. Both directions use reflection over public static fields and
 * walk up through the base classes. Four static dictionaries keyed by instance record, for each
 * kind, whether it supports properties, which properties it offers, what class its value has and
 * what condition type guards it. Each public lookup goes through a protected virtual method, so a
 * subclass adds kinds by declaring static fields and overriding those four methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// Typesafe enum. Each kind is a distinct static instance compared by reference, and subclasses
    /// can add more kinds as static fields.
    /// </summary>
    public class CLayoutEntryType
    {
        /// <summary>
        /// Static field initializers run in textual order, so these kind fields must stay above the
        /// four dictionaries below, whose initializers use them as keys. If they were moved below,
        /// they would still be null when the dictionaries are built. Adding a null key makes
        /// Dictionary throw, and type initialization then fails. The class overrides neither Equals
        /// nor GetHashCode, so the dictionaries look kinds up by reference identity.
        /// </summary>
        readonly public static CLayoutEntryType Text = new CLayoutEntryType();
        readonly public static CLayoutEntryType MarkdownText = new CLayoutEntryType();
        readonly public static CLayoutEntryType Image = new CLayoutEntryType();
        readonly public static CLayoutEntryType Border = new CLayoutEntryType();
        readonly public static CLayoutEntryType ScrollViewer = new CLayoutEntryType();
        readonly public static CLayoutEntryType StackPanel = new CLayoutEntryType();
        readonly public static CLayoutEntryType DockPanel = new CLayoutEntryType();
        /// <summary>
        /// The property list of every kind includes TablePanel_row and TablePanel_column, along
        /// with DockPanel_Dock. Any entry can therefore carry a cell position or a dock side,
        /// whatever its own kind is.
        /// </summary>
        readonly public static CLayoutEntryType TablePanel = new CLayoutEntryType();
        readonly public static CLayoutEntryType WrapPanel = new CLayoutEntryType();
        readonly public static CLayoutEntryType OverlapPanel = new CLayoutEntryType();
        readonly public static CLayoutEntryType Rectangle = new CLayoutEntryType();
        readonly public static CLayoutEntryType Ellipse = new CLayoutEntryType();
        readonly public static CLayoutEntryType Line = new CLayoutEntryType();
        readonly public static CLayoutEntryType Viewbox = new CLayoutEntryType();
        /// <summary>
        /// A new built-in kind declared here needs an entry in each of the four dictionaries below.
        /// Without one, supportsProperties, supportedPropertyTypes, valueType or conditionType
        /// throws InvalidOperationException for it. The field name is also the text that parse
        /// accepts and ToString returns, so renaming a field changes that name.
        /// </summary>
        readonly public static CLayoutEntryType Needle = new CLayoutEntryType();

        /// <summary>
        /// Protected, so new kinds come only from this class or its subclasses.
        /// </summary>
        protected CLayoutEntryType()
        {

        }

        /// <summary>
        /// Finds a kind by the name of its public static field. The search starts on a_type and
        /// walks up the base types, stopping before object. A field that does not hold a
        /// CLayoutEntryType is passed over and the search continues. An unknown name throws.
        /// </summary>
        public static CLayoutEntryType parse(string a_strValue, Type a_type)
        {
            // The search uses a_type exactly as given. To find only the built-in kinds, callers
            // pass typeof(CLayoutEntryType); passing a subclass also makes the kinds it declares
            // reachable.
            Type type = a_type;
            // Using do/while means a_type itself is always searched, including a subclass that
            // declares its own kinds.
            do
            {
                // GetField with no binding flags matches public fields only, is case-sensitive,
                // and does not return static fields inherited from a base class. That is why the
                // loop climbs BaseType itself. For example, "Needle" matches but "needle" does
                // not.
                FieldInfo field = type.GetField(name: a_strValue);
                // A null result only means this level declares no public field by that name, so
                // the search moves on to the base type.
                if (field != null)
                {
                    // Passing null as the target reads the field as a static field. The kind
                    // fields are static, so no instance is needed.
                    object value = field.GetValue(obj: null);
                    // A public static field with the right name but another type fails this check
                    // and is skipped. The walk then continues, so a same-named kind further up the
                    // hierarchy can still be found.
                    if (value is CLayoutEntryType)
                    {
                        // After the is check this cast cannot give null, so parse never returns
                        // null.
                        return value as CLayoutEntryType;
                    }
                }
                // Kinds declared on a base class stay reachable when a subclass is passed in.
                type = type.BaseType;
            }
            while (type != typeof(object));
            // The thrown type is exactly System.Exception. isDefined relies on this to tell an
            // unknown name apart from other failures, so changing it to a derived type would make
            // isDefined rethrow instead of returning false.
            throw new Exception(message: "Unknown type:" + a_strValue);
        }

        /// <summary>
        /// Returns true when parse would succeed for the same arguments, and false when the name is
        /// unknown.
        /// </summary>
        public static bool isDefined(string a_strValue, Type a_type)
        {
            // The answer comes from calling parse and catching its failure, so every call repeats
            // the full reflection walk.
            try
            {
                // parse either returns a non-null kind or throws, so this comparison is true
                // whenever control reaches it.
                return parse(a_strValue: a_strValue, a_type: a_type) != null;
            }
            catch (Exception ex)
            {
                // Only an exception whose runtime type is exactly Exception, the one parse throws
                // for an unknown name, is turned into false. Any derived exception, such as one
                // from a null a_type, propagates unchanged.
                if (ex.GetType() != typeof(Exception)) { throw; }
                // For example, isDefined("Circle", typeof(CLayoutEntryType)) reaches this line and
                // returns false, because no public static field by that name exists.
                return false;
            }
        }

        /// <summary>
        /// Holds the cached field name. Null means either that the name has not been looked up yet
        /// or that the last lookup found no matching field.
        /// </summary>
        private string m_strName;

        /// <summary>
        /// The name is found by reflection on first use and cached. It stays null if no public
        /// static field holds this instance.
        /// </summary>
        public string entryTypeName
        {
            // The name is computed lazily rather than in the constructor. The constructor runs
            // during the static field initializers, before the field that will hold the new
            // instance has been assigned.
            get
            {
                // Because null also marks a failed lookup, a kind that no public static field
                // holds repeats the reflection search on every access.
                if (m_strName == null)
                {
                    // findName sets m_strName as a side effect and leaves it null when nothing
                    // matches.
                    findName();
                }
                // Can return null, for instance for an instance a subclass creates without storing
                // it in a public static field.
                return m_strName;
            }
        }
        /// <summary>
        /// Searches the runtime type of this instance first, then each base class, stopping before
        /// object. The first field whose value is this exact instance supplies the name.
        /// </summary>
        private void findName()
        {
            // The search starts from the runtime type, so kinds declared on a subclass are found
            // there. It then falls back to the base classes.
            Type type = GetType();
            // A do/while loop, so the runtime type itself is always searched before moving to any
            // base type.
            do
            {
                // GetFields with no flags returns public fields declared on this level, but not
                // static fields inherited from a base class, hence the explicit walk. The order of
                // the returned fields is not guaranteed, so if two fields held the same instance,
                // either name could win.
                foreach (FieldInfo fi in type.GetFields())
                {
                    // Compares by reference, so only the field that holds this exact instance
                    // matches.
                    if (fi.GetValue(obj: null) == this)
                    {
                        // The name stored is the field name, which is the same string parse
                        // accepts. For built-in kinds, parse(kind.entryTypeName,
                        // typeof(CLayoutEntryType)) therefore returns the same instance.
                        m_strName = fi.Name;
                        // Returning here exits both the foreach and the do/while loop at the first
                        // match, so the base classes are not searched further.
                        return;
                    }
                }
                // Moves one level up. When the next level is object, the while condition ends the
                // search and m_strName stays null.
                type = type.BaseType;
            }
            while (type != typeof(object));
        }
        /// <summary>
        /// Gives the field name, such as "Text" for CLayoutEntryType.Text. This makes the kind
        /// readable in debuggers and string concatenation.
        /// </summary>
        public override string ToString()
        {
            // May return null if no field holds this instance, because entryTypeName does not
            // substitute a default.
            return entryTypeName;
        }

        /// <summary>
        /// Every built-in kind must have an entry here. A kind missing from the table makes
        /// supportsProperties throw unless a subclass overrides the lookup.
        /// </summary>
        private readonly static Dictionary<CLayoutEntryType, bool> SUPPORTS_PROPERTIES = new Dictionary<CLayoutEntryType, bool>
        {
            {Text, true},
            {MarkdownText, true},
            {Image, true},
            {Border, true},
            {ScrollViewer, true},
            {StackPanel, true},
            {DockPanel, true},
            {WrapPanel, true},
            {OverlapPanel, true},
            {TablePanel, true},
            {Rectangle, true},
            {Ellipse, true},
            {Needle, true},
            {Line, true},
            {Viewbox, true},
        };

        /// <summary>
        /// Tells callers whether asking for supportedPropertyTypes is meaningful for this kind.
        /// Every built-in kind is mapped to true.
        /// </summary>
        public bool supportsProperties
        {
            // Delegates to the virtual method so a subclass can answer for the kinds it adds
            // without touching the base table.
            get { return supportsPropertiesInternal(); }
        }
        /// <summary>
        /// Subclasses override this for the kinds they add. The base version throws for any kind
        /// not in the table.
        /// </summary>
        protected virtual bool supportsPropertiesInternal()
        {
            // The key is checked first so that a missing kind fails with InvalidOperationException
            // rather than the KeyNotFoundException the indexer would raise. Either way, no default
            // answer is given.
            if (SUPPORTS_PROPERTIES.ContainsKey(key: this)) { return SUPPORTS_PROPERTIES[this]; } else { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The properties an editor may offer for each kind. Every kind shares the size, margin,
        /// alignment, enabled, opacity, tooltip, dock, table-cell and highlight set, and then adds
        /// properties of its own. A kind missing from the table throws on lookup. Kinds that have
        /// no entry for a property here are expected to reject that property.
        /// </summary>
        private readonly static Dictionary<CLayoutEntryType, CPropertyType[]> SUPPORTED_PROPERTIES = new Dictionary<CLayoutEntryType, CPropertyType[]>
        {
            {
                Text,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.FontSize,
                    CPropertyType.FontStyle,
                    CPropertyType.FontWeight,
                    CPropertyType.Foreground,
                    CPropertyType.Background,
                    CPropertyType.TextAlignment,
                    CPropertyType.TextDecorations,
                    CPropertyType.TextTrimming,
                    CPropertyType.TextWrapping,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                MarkdownText,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.FontSize,
                    CPropertyType.FontStyle,
                    CPropertyType.FontWeight,
                    CPropertyType.Foreground,
                    CPropertyType.Background,
                    CPropertyType.TextAlignment,
                    CPropertyType.TextDecorations,
                    CPropertyType.TextTrimming,
                    CPropertyType.TextWrapping,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                Image,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Stretch,
                    CPropertyType.StretchDirection,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                Border,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.BorderBrush,
                    CPropertyType.LeftBorderThickness,
                    CPropertyType.TopBorderThickness,
                    CPropertyType.RightBorderThickness,
                    CPropertyType.BottomBorderThickness,
                    CPropertyType.CornerRadius,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                ScrollViewer,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Foreground,
                    CPropertyType.Background,
                    CPropertyType.HorizontalContentAlignment,
                    CPropertyType.VerticalContentAlignment,
                    CPropertyType.HorizontalScrollBarVisibility,
                    CPropertyType.VerticalScrollBarVisibility,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                StackPanel,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.Orientation,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                DockPanel,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                WrapPanel,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                OverlapPanel,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                TablePanel,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.Background,
                    CPropertyType.rowCount,
                    CPropertyType.columnCount,
                    CPropertyType.columnGridBrush,
                    CPropertyType.columnGridThickness,
                    CPropertyType.rowGridBrush,
                    CPropertyType.rowGridThickness,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                }
            },
            {
                Rectangle,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CPropertyType.Fill,
                    CPropertyType.Stroke,
                    CPropertyType.StrokeThickness,
                    CPropertyType.RadiusX,
                    CPropertyType.RadiusY,
                }
            },
            {
                Ellipse,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CPropertyType.Fill,
                    CPropertyType.Stroke,
                    CPropertyType.StrokeThickness,
                }
            },
            {
                Line,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CPropertyType.Stroke,
                    CPropertyType.StrokeThickness,
                    CPropertyType.X1,
                    CPropertyType.Y1,
                    CPropertyType.X2,
                    CPropertyType.Y2,
                }
            },
            {
                Viewbox,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CPropertyType.Stretch,
                    CPropertyType.StretchDirection,
                }
            },
            {
                Needle,
                new CPropertyType[]
                {
                    CPropertyType.Width,
                    CPropertyType.Height,
                    CPropertyType.MinWidth,
                    CPropertyType.MinHeight,
                    CPropertyType.MaxWidth,
                    CPropertyType.MaxHeight,
                    CPropertyType.LeftMargin,
                    CPropertyType.TopMargin,
                    CPropertyType.RightMargin,
                    CPropertyType.BottomMargin,
                    CPropertyType.HorizontalAlignment,
                    CPropertyType.VerticalAlignment,
                    CPropertyType.IsEnabled,
                    CPropertyType.Opacity,
                    CPropertyType.ToolTip,
                    CPropertyType.DockPanel_Dock,
                    CPropertyType.TablePanel_row,
                    CPropertyType.TablePanel_column,
                    CPropertyType.highlight,
                    CPropertyType.Stroke,
                    CPropertyType.StrokeThickness,
                    CPropertyType.centerX,
                    CPropertyType.centerY,
                    CPropertyType.innerRadius,
                    CPropertyType.outerRadius,
                    CPropertyType.needleShrinkFactor,
                    CPropertyType.startAngle,
                    CPropertyType.endAngle,
                    CPropertyType.minValue,
                    CPropertyType.maxValue,
                    CPropertyType.currentValue,
                    CPropertyType.imageCenterX,
                    CPropertyType.imageCenterY,
                    CPropertyType.innerRadiusBrush,
                    CPropertyType.outerRadiusBrush,
                    CPropertyType.needleStroke,
                    CPropertyType.needleStrokeThickness,
                    CPropertyType.largeScaleCount,
                    CPropertyType.largeScaleShrinkFactor,
                    CPropertyType.smallScaleInnerCount,
                    CPropertyType.smallScaleShrinkFactor,
                    CPropertyType.limitCurrentValueOnMinMax,
                }
            },
        };

        /// <summary>
        /// Gives an empty list when the kind does not support properties, so the kind-specific
        /// lookup is then skipped. Otherwise it returns the shared array from the table, not a
        /// copy.
        /// </summary>
        public IList<CPropertyType> supportedPropertyTypes
        {
            // Combines the two virtual lookups: supportsProperties decides whether
            // getSupportedPropertiesInternal is consulted at all.
            get
            {
                // A new empty array is built on each call. A kind that answers false never needs
                // an entry in the property table.
                if (!supportsProperties) { return new CPropertyType[0]; }
                // For example, Text yields 28 entries: the 19 properties every kind shares plus
                // its nine font, colour and text properties. An array returned as IList is
                // fixed-size, so Add and Remove on the result throw NotSupportedException.
                return getSupportedPropertiesInternal();
            }
        }
        /// <summary>
        /// Subclasses override this to supply the lists for the kinds they add.
        /// </summary>
        protected virtual IList<CPropertyType> getSupportedPropertiesInternal()
        {
            // Same lookup pattern as supportsPropertiesInternal: a kind with no entry gets
            // InvalidOperationException, not an empty list.
            if (SUPPORTED_PROPERTIES.ContainsKey(key: this)) { return SUPPORTED_PROPERTIES[this]; } else { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The class of the value each kind's entry holds. Text and Image entries take a localised
        /// string, panel kinds take the panel value type, and Needle takes a file name. The
        /// remaining kinds use the dummy value type.
        /// </summary>
        private readonly static Dictionary<CLayoutEntryType, Type> ENTRY_VALUE_TYPE_DICT = new Dictionary<CLayoutEntryType, Type>
        {
            { Text,             typeof(CLayoutTableEntryLStringValue)},
            { MarkdownText,     typeof(CLayoutTableEntryLStringValue)},
            { Image,            typeof(CLayoutTableEntryLStringValue)},
            { Border,           typeof(CLayoutTableEntryDummyValue)},
            { ScrollViewer,     typeof(CLayoutTableEntryDummyValue)},
            { StackPanel,       typeof(CLayoutTableEntryPanelValue)},
            { DockPanel,        typeof(CLayoutTableEntryPanelValue)},
            { WrapPanel,        typeof(CLayoutTableEntryPanelValue)},
            { OverlapPanel,     typeof(CLayoutTableEntryPanelValue)},
            { TablePanel,       typeof(CLayoutTableEntryPanelValue)},
            { Rectangle,        typeof(CLayoutTableEntryDummyValue)},
            { Ellipse,         typeof(CLayoutTableEntryDummyValue)},
            { Needle,           typeof(CLayoutTableEntryFileNameValue)},
            { Line,             typeof(CLayoutTableEntryDummyValue)},
            { Viewbox,          typeof(CLayoutTableEntryDummyValue)},
        };
        /// <summary>
        /// Reports which value class an entry of this kind uses. For example, StackPanel gives
        /// CLayoutTableEntryPanelValue and Border gives CLayoutTableEntryDummyValue.
        /// </summary>
        public Type valueType
        {
            // Goes through the virtual method, so kinds added by a subclass are answered by that
            // subclass.
            get { return getValueTypeInternal(); }
        }
        /// <summary>
        /// Throws for a kind that is not in the table, unless a subclass overrides this method.
        /// </summary>
        protected virtual Type getValueTypeInternal()
        {
            // The ContainsKey check turns a missing kind into InvalidOperationException, which
            // matches the other three lookups.
            if (ENTRY_VALUE_TYPE_DICT.ContainsKey(key: this)) { return ENTRY_VALUE_TYPE_DICT[this]; }
            else { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Every built-in kind uses a visibility condition. Through CCondition this means an unset
        /// else branch defaults to Collapse.
        /// </summary>
        private readonly static Dictionary<CLayoutEntryType, ConditionType> CONDITION_TYPE_DICT = new Dictionary<CLayoutEntryType, ConditionType>
        {
            { Text,             ConditionType.Visiblity},
            { MarkdownText,     ConditionType.Visiblity},
            { Image,            ConditionType.Visiblity},
            { Border,           ConditionType.Visiblity},
            { ScrollViewer,     ConditionType.Visiblity},
            { StackPanel,       ConditionType.Visiblity},
            { DockPanel,        ConditionType.Visiblity},
            { WrapPanel,        ConditionType.Visiblity},
            { OverlapPanel,     ConditionType.Visiblity},
            { TablePanel,       ConditionType.Visiblity},
            { Rectangle,        ConditionType.Visiblity},
            { Ellipse,          ConditionType.Visiblity},
            { Needle,           ConditionType.Visiblity},
            { Line,             ConditionType.Visiblity},
            { Viewbox,          ConditionType.Visiblity},
        };
        /// <summary>
        /// Read-only here, unlike CCondition.conditionType. It reports which condition type belongs
        /// to this kind, and every built-in kind gives ConditionType.Visiblity.
        /// </summary>
        public ConditionType conditionType
        {
            // Goes through the virtual method, so a subclass can give its own kinds a different
            // condition type.
            get { return getConditionTypeInternal(); }
        }
        /// <summary>
        /// Throws for a kind that is not in the table, unless a subclass overrides this method.
        /// </summary>
        protected virtual ConditionType getConditionTypeInternal()
        {
            // The last of the four table lookups. Like the others, it throws
            // InvalidOperationException for a kind the table lacks, unless a subclass overrides
            // it.
            if (CONDITION_TYPE_DICT.ContainsKey(key: this)) { return CONDITION_TYPE_DICT[this]; }
            else { throw new InvalidOperationException(); }
        }
    }
}
