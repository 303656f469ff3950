/*
 * Static menu actions that take the selected tree items, the application info and a list of
 * delayed operations, and return a result built from true. MediaReset writes an empty value to the
 * item named by the first parameter. MediaTest and Abgleich open modal dialogs owned by the main
 * window and hand them command names taken from the parameters in fixed positions.
 */
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5006_TV4
{
	public class CMenu
	{
		public static CSimpleActionResult MediaReset(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

			// Needs at least one parameter; its Value names the item that receives the empty
			// string.
			easyCommunicationAdapter.writeSyncWithMessageQueue(a_params[0].Value, "");

			// The adapter fetched above is disposed once the single write is done.
			easyCommunicationAdapter.Dispose();
			return true;
		}

		public static CSimpleActionResult MediaTest(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// The language is set before the window is built so its translated texts use the
			// application's language.
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			CTestWindow testWindow = new CTestWindow((IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"), a_applicationInfo);
			testWindow.Owner = Application.Current.MainWindow;

			// Position decides meaning: 0 min limit group, 1 max limit group, 2 trigger, 3 min
			// limit, 4 max limit, 5 current, so six parameters are needed.
			int index = 0;

			// Set the selected commands
			testWindow.minLimitGroup = a_params[index].Value;
			index++;
			testWindow.maxLimitGroup = a_params[index].Value;
			index++;
			testWindow.commandTrigger = a_params[index].Value;
			index++;
			testWindow.commandMinLimit = a_params[index].Value;
			index++;
			testWindow.commandMaxLimit = a_params[index].Value;
			index++;
			testWindow.commandCurrent = a_params[index].Value;
			index++;

			// ShowDialog blocks until the window closes; its result is not used and the action
			// returns true either way.
			bool? showDialog = testWindow.ShowDialog();

			return true;
		}

		public static CSimpleActionResult Abgleich(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			CAdjustmentDlg adjustmentDialog = new CAdjustmentDlg((IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"), a_applicationInfo);
			adjustmentDialog.Owner = Application.Current.MainWindow;

			// Three parameters are needed, in the order zero, span, DP100.
			int index = 0;

			// Set the selected commands
			adjustmentDialog.commandZero = a_params[index].Value;
			index++;
			adjustmentDialog.commandSpan = a_params[index].Value;
			index++;
			adjustmentDialog.commandDP100 = a_params[index].Value;
			index++;

			bool? showDialog = adjustmentDialog.ShowDialog();

			return true;
		}
	}
}
