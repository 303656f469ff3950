using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.IG;
using IXRIRIO.IGfWPF;
using IXRIRIO.TrovisCommonTools3.EditLineDialog;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// The class <c>CEdit</c>
	/// contains methods for custom editing of elements in the IXRIRIO Element Manager Data Sets View
	/// (and possibly other views).
	/// </summary>
	public class CEdit
	{
		/// <summary>
		/// the embedded control for editing lines
		/// </summary>
		private CEditLineEmbeddedDialog m_editLineEmbeddedDialog;


		/// <summary>
		/// writes the data of the edit line control back to the tree items
		/// </summary>
		/// <param name="a_editLineUserControl"></param>
		/// <param name="a_data"></param>
		private static void applyEditLineUserControlData (CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data)
		{
			// The uniform-distribution layout is rejected before anything is written, so the tree
			// items stay untouched when this mode is set.
			if (((TGraphPresentationFlags) CView.convertEnum (typeof (TGraphPresentationFlags), a_data[3].Value) & TGraphPresentationFlags.UniformDataDistribution)
				== TGraphPresentationFlags.UniformDataDistribution)
				throw new NotImplementedException ();

			a_data[0].Value = a_editLineUserControl.filename;

			double fixedXRangePower10;
			string fixedXFooter;
			StandardTrovisCommonTools3.CEdit.splitConversion (a_data[10].Value, out fixedXRangePower10, out fixedXFooter);

			double fixedYRangePower10;
			string fixedYFooter;
			StandardTrovisCommonTools3.CEdit.splitConversion (a_data[11].Value, out fixedYRangePower10, out fixedYFooter);

			// The point count goes to item 21 and the points follow from item 22 as X/Y pairs, so
			// a count of n fills items 22 to 22 + 2n - 1; the list must already hold that many
			// items.
			a_data[21].intValue = a_editLineUserControl.graphData.Count;

			int row = 22;
			for (int i = 0; i < a_editLineUserControl.graphData.Count; i++)
			{
				// Each coordinate is rounded through the axis display format and parsed back with
				// the invariant culture, so the stored value matches what the user saw; dividing
				// by the power of ten undoes the scaling applied on load, e.g. 1250 shown with
				// factor 1000 is stored as 1.25.
				a_data[row].doubleValue = double.Parse(a_editLineUserControl.graph.xAxeCore.getFixedFormatNumber(a_editLineUserControl.graphData[i].x, a_editLineUserControl.graph.fixedXFormatString), CultureInfo.InvariantCulture) / fixedXRangePower10;
				row++;
				a_data[row].doubleValue = double.Parse(a_editLineUserControl.graph.yAxeCore.getFixedFormatNumber(a_editLineUserControl.graphData[i].y, a_editLineUserControl.graph.fixedYFormatString), CultureInfo.InvariantCulture) / fixedYRangePower10;
				row++;
			}

			// Axis limits are written back only for the bounds the edit flags allow, otherwise
			// items 12 to 15 keep their old values.
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMinX) == EEditXYLineFlags.EditMinX)
				a_data[12].doubleValue = a_editLineUserControl.xAxe.absoluteMin;
			// Item 13 holds the maximum, while the axis keeps minimum and range, so the maximum is
			// rebuilt as min + range.
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMaxX) == EEditXYLineFlags.EditMaxX)
				a_data[13].doubleValue = a_editLineUserControl.xAxe.absoluteMin + a_editLineUserControl.xAxe.absoluteRange;
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMinY) == EEditXYLineFlags.EditMinY)
				a_data[14].doubleValue = a_editLineUserControl.yAxe.absoluteMin;
			if ((a_editLineUserControl.editFlags & EEditXYLineFlags.EditMaxY) == EEditXYLineFlags.EditMaxY)
				a_data[15].doubleValue = a_editLineUserControl.yAxe.absoluteMin + a_editLineUserControl.yAxe.absoluteRange;
		}


		/// <summary>
		/// initializes the edit line control from the tree items
		/// </summary>
		/// <param name="a_editLineUserControl"></param>
		/// <param name="a_data"></param>
		private static void initEditLineUserControl (CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data)
		{
			a_editLineUserControl.filename = a_data[0].Value;
			// Automatic scaling is always forced on, whatever item 1 holds.
			TGraphViewFlags graphViewFlags = (TGraphViewFlags) CView.convertEnum (typeof (TGraphViewFlags), a_data[1].Value) | TGraphViewFlags.AutomaticScaling;
			a_editLineUserControl.showArrows = (graphViewFlags & TGraphViewFlags.DrawArrows) == TGraphViewFlags.DrawArrows;
			a_editLineUserControl.squareSize = (graphViewFlags & TGraphViewFlags.QuadraticScaling) == TGraphViewFlags.QuadraticScaling;

			TGraphPresentationFlags graphPresentationFlags 
				= (TGraphPresentationFlags) CView.convertEnum (typeof (TGraphPresentationFlags), a_data[3].Value);
			a_editLineUserControl.showGridX = (graphPresentationFlags & TGraphPresentationFlags.GridLines_X) == TGraphPresentationFlags.GridLines_X;
			a_editLineUserControl.showGridY = (graphPresentationFlags & TGraphPresentationFlags.GridLines_Y) == TGraphPresentationFlags.GridLines_Y;
			a_editLineUserControl.increasing = (graphPresentationFlags & TGraphPresentationFlags.Increasing) == TGraphPresentationFlags.Increasing;
			a_editLineUserControl.decreasing = (graphPresentationFlags & TGraphPresentationFlags.Decreasing) == TGraphPresentationFlags.Decreasing;

			// Loading also refuses the uniform-distribution layout, matching the check on apply.
			if ((graphPresentationFlags & TGraphPresentationFlags.UniformDataDistribution) == TGraphPresentationFlags.UniformDataDistribution)
				throw new NotImplementedException ();

			a_editLineUserControl.xAxe.axeName = a_data[5].Value;
			a_editLineUserControl.xAxe.axeUnit = a_data[6].Value;
			a_editLineUserControl.yAxe.axeName = a_data[8].Value;
			a_editLineUserControl.yAxe.axeUnit = a_data[9].Value;

			double fixedXRangePower10;
			string fixedXFooter;
			StandardTrovisCommonTools3.CEdit.splitConversion (a_data[10].Value, out fixedXRangePower10, out fixedXFooter);

			double fixedYRangePower10;
			string fixedYFooter;
			StandardTrovisCommonTools3.CEdit.splitConversion (a_data[11].Value, out fixedYRangePower10, out fixedYFooter);


			a_editLineUserControl.graph.fixedXFormatString = CAnsiCFormatter.getNETFormatString(fixedXFooter);
			a_editLineUserControl.graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString(fixedYFooter);

			a_editLineUserControl.xAxe.absoluteMin = a_data[12].doubleValue;
			// Items 13 and 15 hold the maximum, so the range is max - min; e.g. min 10 and max 50
			// give a range of 40.
			a_editLineUserControl.xAxe.absoluteRange = a_data[13].doubleValue - a_editLineUserControl.xAxe.absoluteMin;
			a_editLineUserControl.yAxe.absoluteMin = a_data[14].doubleValue;
			a_editLineUserControl.yAxe.absoluteRange = a_data[15].doubleValue - a_editLineUserControl.yAxe.absoluteMin;

			// note: this will invalidate the minPoints and maxPoints properties in the GView
			// therefore, they have to be reinitialized after that!

			a_editLineUserControl.xAxe.currentMin = a_editLineUserControl.xAxe.absoluteMin;
			// The visible range starts as the full absolute range.
			a_editLineUserControl.yAxe.currentMin = a_editLineUserControl.yAxe.absoluteMin;
			a_editLineUserControl.xAxe.currentRange = a_editLineUserControl.xAxe.absoluteRange;
			a_editLineUserControl.yAxe.currentRange = a_editLineUserControl.yAxe.absoluteRange;


			// minPoints
			a_editLineUserControl.minPoints = a_data[16].intValue;
			// maxPoints
			a_editLineUserControl.maxPoints = a_data[17].intValue;
			// deltaX
			a_editLineUserControl.deltaX = a_data[18].doubleValue;
			// deltaY
			a_editLineUserControl.deltaY = a_data[19].doubleValue;

			// allow editing flags
			a_editLineUserControl.editFlags = (EEditXYLineFlags)CView.convertEnum(typeof(EEditXYLineFlags), a_data[20].Value); 

			// Clearing first makes the point list mirror the tree items exactly, so repeated loads
			// (for example on cancel) do not add duplicates.
			a_editLineUserControl.graphData.Clear ();

			int nPoints = a_data[21].intValue;
			int ii = 22;
			for (int i = 0; i < nPoints; i++)
			{
				// create a graph point
				bool locked = false;
				// Only the first and last points can have their X locked, and with a single point
				// both checks apply to that same point.
				if ((graphPresentationFlags & TGraphPresentationFlags.LockXOfFirstPoint) == TGraphPresentationFlags.LockXOfFirstPoint
					&& i == 0)
					locked = true;
				if ((graphPresentationFlags & TGraphPresentationFlags.LockXOfLastPoint) == TGraphPresentationFlags.LockXOfLastPoint
					&& i == nPoints - 1)
					locked = true;

				// Stored values are multiplied by the power-of-ten factor to get display units;
				// apply divides by it again.
				a_editLineUserControl.graphData.Add (new CCharacteristicGraphPoint (a_data[ii].doubleValue * fixedXRangePower10, a_data[ii + 1].doubleValue * fixedYRangePower10, a_editLineUserControl.graph) { isXLocked = locked });
				ii += 2;
			}
		}



		/// <summary>
		/// Custom edit method for bit field data
		/// </summary>
		/// <param name="a_data">TreeItems, defined by GUI slides in cmg</param>
		/// <param name="a_info">infos about the application (like language)</param>
		/// <param name="a_delayedOperations">Unused in this version of cmg.</param>
		/// <returns>a distinct result depending on what the user did in the graphical UI</returns>
		public static CSimpleEditActionResult EditBitField (IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			// Returning true here means the host performs the inline edit itself.
			if (a_info.isInlineEditRequired)
			{
				// defer editing to InlineEditBox created by cmg
				return true;
			}

			// entries
			CBitFieldEntry[] entries = new CBitFieldEntry[a_data[2].intValue];
			// The layout is: item 0 value, item 1 text, item 2 entry count, then value/text pairs,
			// then an exclusion count followed by that many indices; ii walks this variable-length
			// layout.
			int ii = 3;
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i] = new CBitFieldEntry(a_data[ii].intValue, a_data[ii + 1].Value);
				ii += 2;
			}

			// exclusion lists
			int[] exclusionList = new int[a_data[ii].intValue];
			ii++;
			for (int i = 0; i < exclusionList.Length; i++)
			{
				exclusionList[i] = a_data[ii].intValue;
				ii++;
			}

			// create the dialog
			CBitFieldDialog dlg = new CBitFieldDialog(entries, exclusionList, a_data[0].intValue, a_data[1].Value);
			// A cancelled or closed dialog (false or null) leaves item 0 unchanged.
			bool? dialogResult = dlg.ShowDialog ();
			if (dialogResult != true)
				return false;

			// apply result to tree item
			a_data[0].intValue = dlg.getValue();

			return true;
		}


		/// <summary>
		/// sets the value of the specified parameter to the desired value
		/// </summary>
		/// <param name="a_udoParam"></param>
		/// <param name="a_value"></param>
		private static void setValue (IBaseParameter a_udoParam, Double a_value)
		{
			// The parameter is written only when the value differs, so an unchanged value is not
			// marked as processed.
			if (a_udoParam.doubleValue != a_value)
				a_udoParam.setProcessed (a_value.ToString());
		}



		/// <summary>
		/// Custom edit method for TEST data of type TrovisCommonTools3::LINE1D_X
		/// </summary>
		/// <param name="a_data">TreeItems, defined by GUI slides in cmg</param>
		/// <param name="a_info">infos about the application (like language)</param>
		/// <param name="a_delayedOperations">Unused in this version of cmg.</param>
		/// <returns>a distinct result depending on what the user did in the graphical UI</returns>
		public CSimpleEditActionResult EditLineXY (IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			if (a_info.isInlineEditRequired)
			{
				// The embedded dialog is created once per CEdit instance, and its handlers capture
				// the a_data of that first call, so later calls reuse that list.
				if (m_editLineEmbeddedDialog == null)
				{
					// create embedded dlg
					// a_data[2] = Title
					// a_data[4] = XAxisname
					// a_data[7] = YAxisname
					m_editLineEmbeddedDialog = new CEditLineEmbeddedDialog(a_info, a_data[4].Value, a_data[7].Value, a_data ) { title = a_data[2].Value};
					// Cancel reloads the control from the tree items, which discards the user's
					// edits.
					m_editLineEmbeddedDialog.CancelButtonClicked += (a_sender, e) => 
					{
						CEdit.initEditLineUserControl (m_editLineEmbeddedDialog.editLineUserControl, a_data);
					};
					m_editLineEmbeddedDialog.OkButtonClicked += (a_sender, e) =>
					{
						CEdit.applyEditLineUserControlData(m_editLineEmbeddedDialog.editLineUserControl, a_data);
					};
					// Each showing reloads the control, so it always starts from the current tree
					// item values.
					m_editLineEmbeddedDialog.Shown += (a_sender, e) =>
					{
						CEdit.initEditLineUserControl(m_editLineEmbeddedDialog.editLineUserControl, a_data);
					};
				}

				// defer editing to embedded control - return CSimpleEditActionResult with editObject of type CEditLineEmbeddedDialog
				return new CSimpleEditActionResult { editObject = m_editLineEmbeddedDialog };
			}

			// for stand alone dialog boxes, the current language must be set manually. 
			// If we don't do this, results are unpredictable.
			CStaticLanguage.rm.setLanguage(a_info.language);

			// create dlg
			// a_data[2] = Title
			// a_data[4] = XAxisname
			// a_data[7] = YAxisname
			CWPFEditLineDlg dlg = new CWPFEditLineDlg(a_info, a_data[4].Value, a_data[7].Value);

			// Without an application there is no main window, so the owner is set only when one
			// exists.
			if (Application.Current != null)
				dlg.Owner = Application.Current.MainWindow;

			dlg.Title = a_data[2].Value;

			CEdit.initEditLineUserControl(dlg.editLineUserControl, a_data);

			// show the dlg and apply the new data to the presentation
			try
			{
				// On any exception the dialog is closed and the exception is rethrown to the
				// caller.
				bool? result = dlg.ShowDialog();
				if (result == true)
				{
					// update tree items
					applyEditLineUserControlData (dlg.editLineUserControl, a_data);

					return true;
				}
				else
					return false;
			}
			catch (Exception)
			{
				//the dialog is not closed if there is an error (due to annoying setLanguage stuff)
				dlg.Close();
				throw;
			}

		}


		/// <summary>
		/// Edit a <c>status bytes</c>.
		/// New version.
		/// </summary>
		/// <param name="a_data"></param>
		/// <param name="a_info"></param>
		/// <returns></returns>
		public static CSimpleEditActionResult EditStatusByte (IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			return true;
		}

		/// <summary>
		/// Edit a <c>TimeSpan</c>.
		/// New version.
		/// </summary>
		/// <param name="a_data"></param>
		/// <param name="a_info"></param>
		/// <returns>the modified <c>TimeSpan</c></returns>
		public static CSimpleEditActionResult EditTimeSpan (IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
		{
			if (a_info.isInlineEditRequired)
			{
				//defer editing to InlineEditBox created by cmg - command USER_EDIT
				return new CSimpleEditActionResult { editObject = new CTimeEditEmbeddedControl(a_data) };
			}
			else
			{
				// for stand alone dialog boxes, the current language must be set manually. 
				// If we don't do this, results are unpredictable.
				CStaticLanguage.rm.setLanguage(a_info.language);


				//the stand alone dialog
				//a_data[0] = TimeBase in colliscript_seconds (-> IG_Colliscript.pdf, page 141)
				//a_data[1] = TimeDimension in colliscript_seconds
				//a_data[2] = EditableRange.MinTime in stored units
				//a_data[3] = EditableRange.MaxTime in stored units
				//a_data[4] = EditModeFlags, describes what flags (days, hours, etc.) are available
				long timeBase = long.Parse(a_data[0].Value);
				// Item 1 is a divisor, so a value of zero throws before any dialog is shown.
				long timeDimension = long.Parse(a_data[1].Value);

				// Stored values are divided by the time dimension to get seconds and multiplied
				// again on save; e.g. stored 6000 with dimension 100 is shown as 60 seconds, and
				// integer division drops any remainder.
				timeBase /= timeDimension;
				long rangeMin = long.Parse(a_data[2].Value);
				rangeMin /= timeDimension;
				long rangeMax = long.Parse(a_data[3].Value);
				rangeMax /= timeDimension;

				CEditTimeSpanWPFDlg dlg = new CEditTimeSpanWPFDlg();
				dlg.time = new CTimeSpan(timeBase);
				dlg.minTime = new CTimeSpan(rangeMin);
				dlg.maxTime = new CTimeSpan(rangeMax);
				// The edit mode flags are matched by letter: D, H, M and S each enable one field.
				dlg.isDaysAvailable = a_data[4].Value.Contains("D");
				dlg.isHoursAvailable = a_data[4].Value.Contains("H");
				dlg.isMinutesAvailable = a_data[4].Value.Contains("M");
				dlg.isSecondsAvailable = a_data[4].Value.Contains("S");

				// As in EditLineXY, the owner is set only when an application exists.
				if (Application.Current != null)
					dlg.Owner = Application.Current.MainWindow;

				bool? result = dlg.ShowDialog();
				if (result != true)
					return false;

				timeBase = dlg.time.totalSeconds;
				timeBase *= timeDimension;
				a_data[0].Value = timeBase.ToString();

				return true;
			}
		}
	}
}
