/*
 * Shows records from a data table of media and copies the selected one into the window's
 * dependency properties, which the XAML binds to because the window is its own DataContext. The
 * caller sets dataTable and isLoadingData before the window loads. On load, one list entry is
 * built per row and index 0 is selected. That selection raises SelectionChanged, and loadDataRow
 * parses the chosen row's columns into the properties. saveDataRow goes the other way: it makes
 * sure every column exists, asks before replacing a row whose Gas value equals nameID, and then
 * appends the properties as a new row with the next ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5006_TV4;

namespace IXRIRIO.Trovis5006_TV4
{
	/// <summary>
	/// Interaktionslogik für CMediumDataWindow.xaml
	/// </summary>
	public partial class CMediumDataWindow : Window
	{
		#region IDs and Properties

		// Settings

		private const string STR_DB_COL_ID = "ID";
		/// <summary>
		/// Columns are read by name through indexOfColumn, so the column order in the table does
		/// not matter; saveDataRow uses the same names to create missing columns and fill new rows.
		/// </summary>
		private const string STR_DB_COL_HERSTELLER = "Hersteller";
		private const string STR_DB_COL_GAS = "Gas";
		private const string STR_DB_COL_DRUCK = "Druck";
		private const string STR_DB_COL_DICHTEGN = "DichteGN";
		private const string STR_DB_COL_DICHTEFL = "DichteFL";
		private const string STR_DB_COL_DICHTEGB = "DichteGB";
		private const string STR_DB_COL_DICHTEGL = "DichteGL";
		private const string STR_DB_COL_MISCHDICHTE = "Mischdichte";
		private const string STR_DB_COL_MEDIA = "Media";

		// Members

		private IApplicationInfo m_applicationInfo;

		// Contents

		public CTurboDataTable dataTable { get; set; }

		// Properties

		public static DependencyProperty nameIDProperty = DependencyProperty.Register(
			"nameID", typeof(string), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata("MYNAME"));
		/// <summary>
		/// nameID is the key: saveDataRow matches it against the Gas column to detect an existing
		/// entry and writes it into Gas for the new row.
		/// </summary>
		public string nameID
		{
			get { return (string)GetValue(nameIDProperty); }
			set { SetValue(nameIDProperty, value); }
		}

		public static DependencyProperty manufacturerIDProperty = DependencyProperty.Register(
			"manufacturerID", typeof(string), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata("MYNAME"));
		public string manufacturerID
		{
			get { return (string)GetValue(manufacturerIDProperty); }
			set { SetValue(manufacturerIDProperty, value); }
		}

		public static DependencyProperty displayNameProperty = DependencyProperty.Register(
			"displayName", typeof(string), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata("MYNAME"));
		public string displayName
		{
			get { return (string)GetValue(displayNameProperty); }
			set { SetValue(displayNameProperty, value); }
		}

		/// <summary>
		/// The double properties default to 0.0. loadDataRow fills them from parsed columns, and
		/// saveDataRow writes them back as text.
		/// </summary>
		public static DependencyProperty tankPressureProperty = DependencyProperty.Register(
			"tankPressure", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double tankPressure
		{
			get { return (double)GetValue(tankPressureProperty); }
			set { SetValue(tankPressureProperty, value); }
		}

		public static DependencyProperty liquidDensityProperty = DependencyProperty.Register(
			"liquidDensity", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double liquidDensity
		{
			get { return (double)GetValue(liquidDensityProperty); }
			set { SetValue(liquidDensityProperty, value); }
		}

		public static DependencyProperty mixingDensityProperty = DependencyProperty.Register(
			"mixingDensity", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double mixingDensity
		{
			get { return (double)GetValue(mixingDensityProperty); }
			set { SetValue(mixingDensityProperty, value); }
		}

		public static DependencyProperty gasDensityProperty = DependencyProperty.Register(
			"gasDensity", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double gasDensity
		{
			get { return (double)GetValue(gasDensityProperty); }
			set { SetValue(gasDensityProperty, value); }
		}

		public static DependencyProperty tankGasDensityProperty = DependencyProperty.Register(
			"tankGasDensity", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double tankGasDensity
		{
			get { return (double)GetValue(tankGasDensityProperty); }
			set { SetValue(tankGasDensityProperty, value); }
		}

		public static DependencyProperty lineGasDensityProperty = DependencyProperty.Register(
			"lineGasDensity", typeof(double), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(0.0));
		public double lineGasDensity
		{
			get { return (double)GetValue(lineGasDensityProperty); }
			set { SetValue(lineGasDensityProperty, value); }
		}

		/// <summary>
		/// Window_Loaded checks this flag to decide whether the list is filled, so it must be set
		/// before the window is shown.
		/// </summary>
		public static DependencyProperty isLoadingDataProperty = DependencyProperty.Register(
			"isLoadingData", typeof(bool), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(null));
		public bool isLoadingData
		{
			get { return (bool)GetValue(isLoadingDataProperty); }
			set { SetValue(isLoadingDataProperty, value); }
		}

		/// <summary>
		/// Holds one entry per table row, in table order, so a list index is also a row index for
		/// loadDataRow.
		/// </summary>
		public static DependencyProperty mediumDataListProperty = DependencyProperty.Register(
			"mediumDataList", typeof(IList<CMediumDataRow>), typeof(CMediumDataWindow),
			new FrameworkPropertyMetadata(null));
		public IList<CMediumDataRow> mediumDataList
		{
			get { return (IList<CMediumDataRow>)GetValue(mediumDataListProperty); }
			set { SetValue(mediumDataListProperty, value); }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Reads the icon from Application.Current.MainWindow, so a main window must already exist;
		/// a_applicationInfo is later used to find the message box provider and the title.
		/// </summary>
		public CMediumDataWindow(IApplicationInfo a_applicationInfo)
		{
			InitializeComponent();
			this.Icon = Application.Current.MainWindow.Icon;
			CStaticLanguage.rm.translateControl(this);
			this.DataContext = this;
			m_applicationInfo = a_applicationInfo;
		}

		#endregion

		#region Event Handling - Intern

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Without a table there is nothing to list, so mediumDataList stays null and no row is
			// selected.
			if (null == dataTable)
			{
				return;
			}

			if (isLoadingData)
			{
				// The array is sized to the row count; a row that throws IOException leaves a null
				// entry at its index and the loop moves on.
				mediumDataList = new CMediumDataRow[dataTable.getRowCount()];

				for (int i = 0; i < dataTable.getRowCount(); i++)
				{
					try
					{
						string[] row = dataTable.getRow(i);

						mediumDataList[i] = new CMediumDataRow();
						mediumDataList[i].mediumName = row[dataTable.indexOfColumn(STR_DB_COL_GAS)];
						mediumDataList[i].mediumPressure = row[dataTable.indexOfColumn(STR_DB_COL_DRUCK)];
						mediumDataList[i].mediumLiquidDensity = row[dataTable.indexOfColumn(STR_DB_COL_DICHTEFL)];
					}
					catch (IOException ex)
					{
						((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
					}
				}

				// Selecting index 0 raises SelectionChanged, which loads the first row into the
				// bound properties so the fields are not left at their defaults.
				m_ctrlListView.SelectedIndex = 0;
			}
		}

		#endregion

		#region DataRow Functions

		/// <summary>
		/// Turns a stored number into a double regardless of the machine culture. For example
		/// "1,25" becomes "1.25" and parses to 1.25 under the invariant culture. Text that is not a
		/// number throws FormatException, which loadDataRow catches.
		/// </summary>
		private double convertStringToDouble(string a_strValue)
		{
			return double.Parse(
				(a_strValue.Replace(',', '.')), // Messwertfilter bei uns ersetzt ',' mit '.', ohne Kultur kann double.Parse einen Fehler bzgl. des Dezimaltrennzeichens werfen
				NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies one table row into the bound properties. An index outside the table, such as -1
		/// when the list has no selection, returns without touching them. If a parse fails partway,
		/// the properties already set keep their new values and the rest keep their old ones.
		/// </summary>
		private void loadDataRow(int a_nRowIndex)
		{
			if (a_nRowIndex < 0 || dataTable.getRowCount() <= a_nRowIndex)
			{
				return;
			}

			try
			{
				string[] row = dataTable.getRow(a_nRowIndex);

				displayName = row[dataTable.indexOfColumn(STR_DB_COL_MEDIA)];
				// Display names longer than eight characters are cut to their first eight, e.g.
				// "Propane-Mix" becomes "Propane-".
				if (8 < displayName.Length)
				{
					displayName = displayName.Substring(0, 8);
				}
				tankPressure = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DRUCK)]);
				liquidDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEFL)]);
				mixingDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_MISCHDICHTE)]);
				gasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGN)]);
				tankGasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGB)]);
				lineGasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGL)]);
			}
			catch (IOException ex)
			{
				((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
			}
			catch (FormatException ex)
			{
				((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// The list's selected index is used directly as the table row index, which holds because
		/// the list was built row by row.
		/// </summary>
		private void m_ctrlListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			loadDataRow(m_ctrlListView.SelectedIndex);
		}

		/// <summary>
		/// Returns true when a row was appended and false when the user declines to replace the
		/// existing entry. If an IOException is caught, the flag is returned as it stood at that
		/// point.
		/// </summary>
		public bool saveDataRow(CTurboDataTable a_table)
		{
			bool bNewData = true;

			try
			{
				#region Init

				// Adds any missing column first so every setItem below finds its column; on an
				// empty table this creates the whole layout.
				if (!a_table.containsColumn(STR_DB_COL_ID))
				{
					a_table.addColumn(STR_DB_COL_ID);
				}
				if (!a_table.containsColumn(STR_DB_COL_HERSTELLER))
				{
					a_table.addColumn(STR_DB_COL_HERSTELLER);
				}
				if (!a_table.containsColumn(STR_DB_COL_GAS))
				{
					a_table.addColumn(STR_DB_COL_GAS);
				}
				if (!a_table.containsColumn(STR_DB_COL_DRUCK))
				{
					a_table.addColumn(STR_DB_COL_DRUCK);
				}
				if (!a_table.containsColumn(STR_DB_COL_DICHTEGN))
				{
					a_table.addColumn(STR_DB_COL_DICHTEGN);
				}
				if (!a_table.containsColumn(STR_DB_COL_DICHTEFL))
				{
					a_table.addColumn(STR_DB_COL_DICHTEFL);
				}
				if (!a_table.containsColumn(STR_DB_COL_DICHTEGB))
				{
					a_table.addColumn(STR_DB_COL_DICHTEGB);
				}
				if (!a_table.containsColumn(STR_DB_COL_DICHTEGL))
				{
					a_table.addColumn(STR_DB_COL_DICHTEGL);
				}
				if (!a_table.containsColumn(STR_DB_COL_MISCHDICHTE))
				{
					a_table.addColumn(STR_DB_COL_MISCHDICHTE);
				}
				if (!a_table.containsColumn(STR_DB_COL_MEDIA))
				{
					a_table.addColumn(STR_DB_COL_MEDIA);
				}

				#endregion

				// A negative index means no row has this Gas value, so the entry is simply
				// appended.
				int nRowIndex = a_table.findRowIndex(a_table.indexOfColumn(STR_DB_COL_GAS), nameID);
				if (0 <= nRowIndex)
				{
					// The $DBITEMNAME$ placeholder in the translated question is replaced by the
					// entry's name.
					string strQuestion = CStaticLanguage.rm.getString("strDataOverwrite").Replace("$DBITEMNAME$", nameID);

					if (ProviderMessageBoxResultEx.Yes == ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
						strQuestion,
						m_applicationInfo.applicationTitle,
						ProviderMessageBoxButtons.YesNo,
						ProviderMessageBoxIcon.Information))
					{
						// The old row is removed and replaced by the appended one, which gets a
						// new ID rather than the deleted row's ID.
						a_table.deleteRow(nRowIndex);
					}
					else
					{
						bNewData = false;
					}
				}

				if (bNewData)
				{
					a_table.sort(STR_DB_COL_ID);
					// The new ID is the ID of the last row after sorting on the ID column, plus
					// one. For example, if the last sorted row holds "12", the new row gets "13".
					// This relies on the sort leaving the highest ID at the end. An empty table
					// starts at "1".
					string nNameID = (0 == a_table.getRowCount() ? 1 : int.Parse(
						a_table.getRow(a_table.getRowCount() - 1)[a_table.indexOfColumn(STR_DB_COL_ID)], NumberStyles.Integer, CultureInfo.InvariantCulture) + 1).ToString();
					// addRow appends, so getRowCount() - 1 addresses the new row in every setItem
					// call that follows.
					a_table.addRow();
					a_table.setItem(STR_DB_COL_ID, a_table.getRowCount() - 1, nNameID);
					a_table.setItem(STR_DB_COL_GAS, a_table.getRowCount() - 1, nameID);
					a_table.setItem(STR_DB_COL_HERSTELLER, a_table.getRowCount() - 1, manufacturerID);
					a_table.setItem(STR_DB_COL_MEDIA, a_table.getRowCount() - 1, displayName);
					// The doubles are written with the current culture; because
					// convertStringToDouble swaps ',' for '.', a value stored as "1,5" reads back
					// as 1.5.
					a_table.setItem(STR_DB_COL_DRUCK, a_table.getRowCount() - 1, tankPressure.ToString());
					a_table.setItem(STR_DB_COL_DICHTEFL, a_table.getRowCount() - 1, liquidDensity.ToString());
					a_table.setItem(STR_DB_COL_MISCHDICHTE, a_table.getRowCount() - 1, mixingDensity.ToString());
					a_table.setItem(STR_DB_COL_DICHTEGN, a_table.getRowCount() - 1, gasDensity.ToString());
					a_table.setItem(STR_DB_COL_DICHTEGB, a_table.getRowCount() - 1, tankGasDensity.ToString());
					a_table.setItem(STR_DB_COL_DICHTEGL, a_table.getRowCount() - 1, lineGasDensity.ToString());
				}
			}
			catch (IOException ex)
			{
				((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
			}

			return bNewData;
		}

		#endregion

    }
}
