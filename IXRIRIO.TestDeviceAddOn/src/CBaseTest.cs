using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// A device test over the listed parameters: each step sets a value, writes the parameter to
	/// the device and reads it back; the value read must be the one written. Each entry's result
	/// is "OK" or starts with "Fehler". The steps run one after the other through the kernel's
	/// communication thread; results and progress are handed back on the thread that started the
	/// test.
	/// </summary>
	public abstract class CBaseTest
	{
		/// <summary>
		/// One value to write: the entry it belongs to and what sets the value.
		/// </summary>
		protected class CTestStep
		{
			public CTestStep(CTreeNodeTestEntry a_entry, string a_strDescription, Action<IBaseTreeNode> a_setValue)
			{
				entry = a_entry;
				description = a_strDescription;
				setValue = a_setValue;
			}

			public CTreeNodeTestEntry entry { get; private set; }
			public string description { get; private set; }
			public Action<IBaseTreeNode> setValue { get; private set; }
			public string expectedValue { get; set; }
		}

		private List<CTreeNodeTestEntry> m_entries;
		private List<CTestStep> m_steps;
		private Dictionary<CTreeNodeTestEntry, string> m_errors = new Dictionary<CTreeNodeTestEntry, string>();
		private SynchronizationContext m_context;
		private int m_nStep;

		protected CBaseTest(IList<CTreeNodeTestEntry> a_entries, IBaseDatabase a_database)
		{
			m_entries = a_entries.ToList();
			database = a_database;
			applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
		}

		protected IBaseDatabase database { get; private set; }
		protected IApplicationRemoteControl applicationRemoteControl { get; private set; }

		/// <summary>
		/// With true, all steps are written first, the defaults are loaded, and only then is each
		/// value read back, so a value can only come back from the device.
		/// </summary>
		protected virtual bool readAfterAllWritten { get { return false; } }

		protected abstract IEnumerable<CTestStep> createSteps(IList<CTreeNodeTestEntry> a_entries);

		public event EventHandler<CProgressEventArgs> progressEvent;

		public void execute()
		{
			m_context = SynchronizationContext.Current ?? new SynchronizationContext();
			m_steps = createSteps(m_entries).ToList();
			foreach (CTreeNodeTestEntry entry in m_entries)
			{
				entry.testResult = "...";
			}
			m_nStep = 0;
			writeNextStep();
		}

		private void writeNextStep()
		{
			if (m_nStep >= m_steps.Count)
			{
				if (readAfterAllWritten)
				{
					applicationRemoteControl.loadDefaults();
					m_nStep = 0;
					readNextStep();
				}
				else
				{
					finish();
				}
				return;
			}
			CTestStep step = m_steps[m_nStep];
			reportProgress("Schreiben " + (m_nStep + 1).ToString() + "/" + m_steps.Count.ToString());
			step.setValue(step.entry.treeNode);
			step.expectedValue = step.entry.treeNode.treeItemParameter.Value;
			applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { step.entry.treeNode }, false, false, false, false, writeCallback, false, step);
		}

		private void writeCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
		{
			m_context.Post(state =>
			{
				CTestStep step = (CTestStep)a_tag;
				if (a_result != AsyncCommResult.Ok)
				{
					addError(step, "Schreiben " + a_result.ToString());
					m_nStep++;
					writeNextStep();
				}
				else if (readAfterAllWritten)
				{
					m_nStep++;
					writeNextStep();
				}
				else
				{
					applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { step.entry.treeNode }, false, false, false, false, readCallback, step);
				}
			}, null);
		}

		private void readNextStep()
		{
			if (m_nStep >= m_steps.Count)
			{
				finish();
				return;
			}
			reportProgress("Lesen " + (m_nStep + 1).ToString() + "/" + m_steps.Count.ToString());
			CTestStep step = m_steps[m_nStep];
			applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { step.entry.treeNode }, false, false, false, false, readCallback, step);
		}

		private void readCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
		{
			m_context.Post(state =>
			{
				CTestStep step = (CTestStep)a_tag;
				string strRead = step.entry.treeNode.treeItemParameter.Value;
				if (a_result != AsyncCommResult.Ok)
				{
					addError(step, "Lesen " + a_result.ToString());
				}
				else if (strRead != step.expectedValue)
				{
					addError(step, "geschrieben '" + step.expectedValue + "', gelesen '" + strRead + "'");
				}
				m_nStep++;
				if (readAfterAllWritten)
				{
					readNextStep();
				}
				else
				{
					writeNextStep();
				}
			}, null);
		}

		private void addError(CTestStep a_step, string a_strError)
		{
			string strText = a_step.description + ": " + a_strError;
			m_errors[a_step.entry] = m_errors.ContainsKey(a_step.entry) ? m_errors[a_step.entry] + "; " + strText : strText;
		}

		private void finish()
		{
			foreach (CTreeNodeTestEntry entry in m_entries)
			{
				entry.testResult = m_errors.ContainsKey(entry) ? "Fehler: " + m_errors[entry] : "OK";
			}
			reportProgress(GetType().Name + " beendet, " + m_errors.Count.ToString() + " Fehler");
		}

		private void reportProgress(string a_strText)
		{
			if (progressEvent != null)
			{
				progressEvent(this, new CProgressEventArgs(a_strText));
			}
		}
	}
}
