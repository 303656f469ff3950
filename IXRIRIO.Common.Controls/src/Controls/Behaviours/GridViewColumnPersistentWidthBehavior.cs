/*
 * Persists each GridView column's width in one application setting string and applies it again
 * when the behaviour attaches. The setting holds entries separated by semicolons, each formatted
 * and parsed by CStringKeyValuePair, with the column id as key and the width as text. On attach
 * the setting is parsed and the stored width is assigned. Afterwards every ActualWidth change
 * re-reads the whole setting, updates one entry, then rebuilds and saves the whole string, so
 * columns with different ids share the setting without losing each other's entries.
 */
using Microsoft.Xaml.Behaviors;
using IXRIRIO.Common.Controls.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace IXRIRIO.Common.Controls.Behaviours
{
    public class GridViewColumnPersistentWidthBehavior : Behavior<GridViewColumn>
    {
        #region Private Classes

        private class GridViewColumnsWidthsCollection
        {
            private const string SEPARATOR = ";";

            private Dictionary<string, double> m_gridViewColumnsWidths = new Dictionary<string, double>();

            private GridViewColumnsWidthsCollection()
            {
            }

            #region Public Methods

            public static GridViewColumnsWidthsCollection FromAppConfig()
            {
                // RemoveEmptyEntries drops empty pieces, so an empty setting yields an empty
                // collection and a trailing or doubled separator does no harm.
                var keyValuePairs = Settings.Default.GridViewColumnsWidths.Split(new string[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                var result = new GridViewColumnsWidthsCollection();
                foreach (var keyValuePair in keyValuePairs)
                {
                    var stringKeyValuePair = CStringKeyValuePair.parse(keyValuePair);
                    // Dictionary.Add throws on a repeated column id, and double.Parse throws on a
                    // value that is not a number.
                    result.m_gridViewColumnsWidths.Add(stringKeyValuePair.key, double.Parse(stringKeyValuePair.value));
                }

                return result;
            }

            public double GetColumnWidth(string a_gridViewColumnId)
            {
                if (!m_gridViewColumnsWidths.ContainsKey(a_gridViewColumnId))
                    return double.NaN;

                return m_gridViewColumnsWidths[a_gridViewColumnId];
            }

            public void SetColumnWidth(string a_gridViewColumnId, double a_actualWidth)
            {
                m_gridViewColumnsWidths[a_gridViewColumnId] = a_actualWidth;

                string asStringForAppConfig = string.Empty;

                foreach (var gridViewColumnsWidth in m_gridViewColumnsWidths)
                {
                    // The separator goes before every entry but the first; for example, two stored
                    // columns give two entries joined by one semicolon, with none at either end.
                    if (!string.IsNullOrWhiteSpace(asStringForAppConfig))
                    {
                        asStringForAppConfig += SEPARATOR;
                    }
                    asStringForAppConfig += new CStringKeyValuePair(gridViewColumnsWidth.Key, gridViewColumnsWidth.Value.ToString()).ToString();
                }

                Settings.Default.GridViewColumnsWidths = asStringForAppConfig;
                Settings.Default.Save();
            }

            #endregion
        }

        #endregion

        #region Public Fields

        public static readonly DependencyProperty GridViewColumnIdProperty =
            DependencyProperty.Register(nameof(GridViewColumnId),
            typeof(string),
            typeof(GridViewColumnPersistentWidthBehavior));

        #endregion

        #region Public Properties

        public string GridViewColumnId
        {
            get => (string)GetValue(GridViewColumnIdProperty);
            set => SetValue(GridViewColumnIdProperty, value);
        }

        #endregion

        #region Private Methods

        private void GridViewColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored; each ActualWidth change reloads, updates and
            // saves the setting.
            if (e.PropertyName == nameof(GridViewColumn.ActualWidth))
            {
                var senderGridViewColumn = (GridViewColumn)sender;

                GridViewColumnsWidthsCollection
                    .FromAppConfig()
                    .SetColumnWidth(GridViewColumnId, senderGridViewColumn.ActualWidth);
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            // The id is the key in the stored setting, so an empty one is refused before any width
            // is read.
            if (string.IsNullOrWhiteSpace(GridViewColumnId))
            {
                throw new Exception("The 'GridViewColumnId' property may not be null or empty!");
            }

            AssociatedObject.Width = GridViewColumnsWidthsCollection
                .FromAppConfig()
                .GetColumnWidth(GridViewColumnId);

            ((INotifyPropertyChanged)AssociatedObject).PropertyChanged += GridViewColumn_PropertyChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            ((INotifyPropertyChanged)AssociatedObject).PropertyChanged -= GridViewColumn_PropertyChanged;
        }

        #endregion
    }
}
