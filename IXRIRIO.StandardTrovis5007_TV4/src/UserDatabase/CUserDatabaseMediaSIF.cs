/*
 * Moves one medium record between the parameter tree and the view service. SetCurrentMediumInfo
 * stores an incoming record as the next value under a lock and calls WM_UpdateEvent.
 * onUpdateFromSIF writes that next record into the parameter list at fixed positions, then calls
 * CMediaFactory.updateMediumData and fires events. onUpdateToSIF reads the same positions back,
 * scales the integer items to real numbers and publishes a new current record for
 * GetCurrentMediumInfo. The read, write, file and dataset hooks do nothing, so values move only
 * through these two update methods.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisLogic.Collections;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.Common;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
	public class CUserDatabaseMediaSIF : CBaseSIFDataCore, IUserDatabaseMediaInfoTrovisViewService
	{
		public CUserDatabaseMediaSIF()
		{
		}

		#region CBaseSIFDataCore abstract methods implementation
		#region CBaseSIFDataCore.onCreateDataCore() abstract method implementation
		protected override void onCreateDataCore( IList<ITreeItem> a_params,
		                                           IApplicationInfo a_applicationInfo )
		{
		}
		#endregion
		
		#region CBaseSIFDataCore.onLanguageChanged() abstract method implementation
		protected override void onLanguageChanged( string a_language )
		{
		}
		#endregion
		
		#region CBaseSIFDataCore.onRead() abstract method implementation
		/// <summary>
		/// Returns NO_ERROR without touching the parameters; values change only through the two
		/// update methods.
		/// </summary>
		protected override TParameterErrorInfo onRead( IList<ITreeItem> a_params, 
		                                                IApplicationInfo a_applicationInfo,
		                                                progressDelegate a_ProgressDelegate)
		{
			return TParameterErrorInfo.NO_ERROR;
		}
		#endregion

		#region CBaseSIFDataCore.onUpdateFromSIF() abstract method implementation
		protected override void onUpdateFromSIF(IList<ITreeItem> a_params,
		                                        IApplicationInfo a_applicationInfo)
		{
			// The queue walks a_params in order, so after the leading items each apply and skip
			// call here must sit at the same position as its dequeue in onUpdateToSIF.
			CTrovisTreeItemsQueue queue = new CTrovisTreeItemsQueue(a_params);
			
			// The list starts with the 13 container and 5 vehicle items that updateMediumData reads
			// below; onUpdateToSIF's list has 1 unit string in their place.
			queue.skipParams(18);
			// Reads the record last passed to SetCurrentMediumInfo. The medium identifier is
			// written from its gas string, and onUpdateToSIF later fills both mediaId and gas from
			// this one item.
			queue.applyStringValue(m_nextTV4MediumInfo.gas);
			queue.skipParams(1);
			// Each factor is the reverse of the multiplier in onUpdateToSIF, so the values travel
			// as scaled integers; for example a device value of 98765 reads back as a shrink
			// factor of 0.98765.
			queue.applyDoubleValue(m_nextTV4MediumInfo.shrinkFactor, 100000.0);
			queue.applyDoubleValue(m_nextTV4MediumInfo.fluidDensity, 10000.0);
			queue.applyDoubleValue(m_nextTV4MediumInfo.standardGasDensity, 10000.0);
			queue.applyDoubleValue(m_nextTV4MediumInfo.containerDensity, 10000.0);
			queue.applyDoubleValue(m_nextTV4MediumInfo.measuringLineDensity, 10000.0);
			queue.applyDoubleValue(m_nextTV4MediumInfo.mixedDensity, 10000.0);
			queue.skipParams(3);
			queue.applyDoubleValue(m_nextTV4MediumInfo.operatingPressure, 1000.0);
			queue.skipParams(11);

			// The last three items are optional. They are written only when queue.count is at
			// least 3, which is the same test onUpdateToSIF uses, so a shorter list is left as it
			// is.
			if (queue.count >= 3)
			{
				queue.applyIntValue((int)m_nextTV4MediumInfo.densityCalculation);
				
				// Unknown is skipped instead of written: the device value is the enum value, 0..6, so
				// Unknown has no device value of its own.
				if (m_nextTV4MediumInfo.mediumForDensityCorrection != EDensityMedium.Unknown)
				{
					queue.applyIntValue((int)m_nextTV4MediumInfo.mediumForDensityCorrection);
				}
				else
				{
					queue.skipParams(1);
				}

				queue.applyDoubleValue(m_nextTV4MediumInfo.operatingFillingLimit, 10000.0);
			}
			
			// Runs after all medium items are applied, so it works on the list with the new values
			// already in place.
			CMediaFactory.updateMediumData(a_params, a_applicationInfo, EMediumFlags.NONE, 0);
			
			applicationRemoteControl.fireEvents(true);
		}
		#endregion
		
		#region CBaseSIFDataCore.onUpdateToSIF() abstract method implementation
		protected override void onUpdateToSIF(IList<ITreeItem> a_params,
		                                        IApplicationInfo a_applicationInfo)
		{
			CTrovisTreeItemsQueue queue = new CTrovisTreeItemsQueue(a_params);
			
			// Assigning through the property raises OperatingPressureUnitChanged only when the
			// unit string differs from the one read last time.
			OperatingPressureUnit = queue.dequeueStringValue();
			
			string mediumId = queue.dequeueStringValue();
			queue.skipParams(1);
			// Device items are integers scaled by a fixed power of ten. For example, 98765 *
			// 0.00001 gives a shrink factor of 0.98765, and 12345 * 0.0001 gives a density of
			// 1.2345.
			double shrinkFactor = queue.dequeueDoubleValue() * 0.00001;
			double fluidDensity = queue.dequeueDoubleValue() * 0.0001;
			double standardGasDensity = queue.dequeueDoubleValue() * 0.0001;
			double containerDensity = queue.dequeueDoubleValue() * 0.0001;
			double measuringLineDensity = queue.dequeueDoubleValue() * 0.0001;
			double mixedDensity = queue.dequeueDoubleValue() * 0.0001;
			queue.skipParams(3);
			double operatingPressure = queue.dequeueDoubleValue() * 0.001;
			queue.skipParams(11);
			
			// These defaults apply when the list lacks the three optional items: manual
			// calculation, Unknown medium and no filling limit.
			EDensityCalculation densityCalculation = EDensityCalculation.MANUAL;
			EDensityMedium mediumForDensityCorrection = EDensityMedium.Unknown;
			double? operatingFillingLimit = null;
			if(queue.count >= 3)
			{
				densityCalculation = (EDensityCalculation)queue.dequeueIntValue();
				// The stored value is the enum value itself, e.g. 0 is AR, as written above.
				mediumForDensityCorrection = (EDensityMedium)queue.dequeueIntValue();
				// The item is read as an integer and scaled like the densities, so 8500 becomes
				// 0.85.
				operatingFillingLimit =  queue.dequeueIntValue() * 0.0001;
			}
				
			// Builds a new record instead of changing the old one in place. It counts as valid
			// only when no dequeued item was invalid, and mediaId and gas share the one identifier
			// item.
			m_currentTV4MediumInfo = new CUserDatabaseMediumInfo {
				mediaId = mediumId,
				gas = mediumId,
				isValid = queue.invalidDeqeuedItemsCount == 0,
				shrinkFactor = shrinkFactor,
				containerDensity = containerDensity,
				fluidDensity = fluidDensity,
				measuringLineDensity = measuringLineDensity,
				mixedDensity = mixedDensity,
				operatingPressure = operatingPressure,
				standardGasDensity = standardGasDensity,
				densityCalculation = densityCalculation,
				mediumForDensityCorrection = mediumForDensityCorrection,
				operatingFillingLimit = operatingFillingLimit
			};
		}
		#endregion
		
		#region CBaseSIFDataCore.onWrite() abstract method implementation
		protected override TParameterErrorInfo onWrite( IList<ITreeItem> a_params,
		                                                 IApplicationInfo a_applicationInfo,
		                                                 progressDelegate a_ProgressDelegate)
		{
			return TParameterErrorInfo.NO_ERROR;
		}
		#endregion
		#endregion
		
		#region CBaseSIFDataCore abstract methods skipped implementation
		/// <summary>
		/// Nothing is exported, and both item counts are zero; this class keeps no state of its own
		/// to persist.
		/// </summary>
		public override void exportToDataSet(CTurboDataSet a_dataSet)
		{
		}
		
		public override int getReadItemCount()
		{
			return 0;
		}
		
		public override int getWriteItemCount()
		{
			return 0;
		}
		
		public override void readFromFile(CTroFile a_file)
		{
		}
		
		public override void reinitialize()
		{
		}
		
		public override void verifyOnlineMode()
		{
		}
		
		public override void writeToFile(CTroFile a_file)
		{
		}
		#endregion
		
		#region IUserDatabaseMediaInfoTrovisViewService interface methods implementation
		/// <summary>
		/// Returns null until onUpdateToSIF has run at least once.
		/// </summary>
		public CUserDatabaseMediumInfo GetCurrentMediumInfo()
		{
			return m_currentTV4MediumInfo;
		}
		
		public string OperatingPressureUnit
		{
			get { return m_operatingPressureUnit; }
			set { 
				// Assigning the same unit again raises no event.
				if(m_operatingPressureUnit != value)
				{
					m_operatingPressureUnit = value;
					OperatingPressureUnitChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}		
		
		public event EventHandler OperatingPressureUnitChanged;

		/// <summary>
		/// A null record is ignored, so the previous next record stays in place. Any other record
		/// becomes the source for the next onUpdateFromSIF.
		/// </summary>
		public void SetCurrentMediumInfo(CUserDatabaseMediumInfo a_mediumInfo)
		{
			if(a_mediumInfo is null) return;
			lock (m_lockObject)
			{
					m_nextTV4MediumInfo = a_mediumInfo;
					WM_UpdateEvent(EventArgs.Empty, this);
			}
		}

		public void setModifiedFlag(bool a_isModified)
		{
			this.isModified = a_isModified;
		}
		#endregion

		object m_lockObject = new object();

		/// <summary>
		/// Holds the record last read from the parameters; GetCurrentMediumInfo returns it.
		/// </summary>
		CUserDatabaseMediumInfo m_currentTV4MediumInfo;
		/// <summary>
		/// Holds the record to write on the next onUpdateFromSIF; only SetCurrentMediumInfo sets
		/// it.
		/// </summary>
		CUserDatabaseMediumInfo m_nextTV4MediumInfo;
		string m_operatingPressureUnit;
	}
}
