/*
 * Contract for one tree parameter. It has settable state flags with change events, value events
 * before and after change or no change, and pre and post hooks for read, write and edit that take
 * the pending delayed operations. It converts between raw and processed text and has default
 * loading and validity checks. It can find dependent parameters and links to its tree node and
 * object parameter link.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseParameter : ITreeItem
	{
		bool actionFlag { get; set; }

		bool communicationFlag { get; set; }

		/// <summary>
		/// Returns IEditActionResult, which adds the edited object to the outcome.
		/// </summary>
		IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

		bool executeFlag { get; set; }

		IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, TDependencyResolveFlags a_resolveFlags);

		Int32 id { get; }

		bool invalidFlag { get; set; }

		bool keepUnchangedByLoadingDefaultFlag { get; set; }

		bool loadDefault(bool a_bForceDefault, bool a_bCheckValid);

		void checkValid();

		void loadDefaultFlags();

		bool lockedFlag { get; set; }

		bool lowerLimitFlag { get; set; }

		bool modifiedFlag { get; set; }

		TParameterDataSource parameterSource { get; set; }

		event EventHandler parameterSourceChanged;

		event EventHandler parameterSourceNotChanged;

		IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations);

		IActionResult postRead(IList<IDelayedOperation> a_delayedOperations);

		IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preRead(IList<IDelayedOperation> a_delayedOperations);

		IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations);

		bool readFlag { get; set; }

		bool statusFlag { get; }

		bool upperLimitFlag { get; set; }

		bool visibleFlag { get; set; }

		bool writeFlag { get; set; }

		bool infoFlag { get; set; }

		bool directFlag { get; set; }

		IEnumerable<IBaseParameter> getDirectCommunicationDependetParameters();

		event TBeforeParameterValueChangedDelegate beforeParameterValueChangedEvent;

		event TParameterValueChangedDelegate parameterValueChangedEvent;

		event TParameterValueNotChangedDelegate parameterValueNotChangedEvent;

		event TParameterFlagsChangedDelegate parameterFlagsChangedEvent;

		string getValue(string a_strColumnField);

		bool isParameterValueInitialized { get; }

		IEnumerable<ITreeItem> getITreeItems(string m_strColumn);

		String getProcessed();

		void setProcessed(String a_strProc);

		/// <summary>
		/// Returns TConvertInResult, which holds the text, numeric value, decimal places and icon
		/// index, and converts implicitly to the text.
		/// </summary>
		TConvertInResult getProcessedFromRaw(string a_strRawValue);

		string getRawFromProcessed(string a_strProcValue);

		bool hasCommunicationEntries { get; }

		bool isDefaultValueConst { get; }

		IBaseTreeNode currentTreeNode { get; }

		IBaseObjectParameterLink objectParameterLink { get; }
	}
}
