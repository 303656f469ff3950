/*
 * Moves one tank record between the parameter tree and the view service. SetCurrentTankInfo stores
 * an incoming record as the next value under a lock and calls WM_UpdateEvent. onUpdateFromSIF
 * takes the same lock, writes that record into the parameter list at fixed positions, calls
 * CMediaFactory.updateContainerData and fires events. onUpdateToSIF reads the same positions back,
 * turns the container type into its angle code and publishes a new current record for
 * GetCurrentTankInfo.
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
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.Common;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
	public class CUserDatabaseTanksSIF : CBaseSIFDataCore, IUserDatabaseTanksInfoTrovisViewService
	{
		public CUserDatabaseTanksSIF()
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
			lock (m_lockObject)
			{
				// The positions here match onUpdateToSIF item for item, including the leading
				// skipped item and the skipped blocks of 3 and 33.
				CTrovisTreeItemsQueue queue = new CTrovisTreeItemsQueue(a_params);
				
				queue.skipParams(1);
				// containerType is derived from angle and throws for any angle other than 0, 90,
				// -1 or 100, so the record must carry one of those codes.
				queue.applyIntValue((int)m_nextTV4TankInfo.containerType);
				queue.applyIntValue((int)m_nextTV4TankInfo.bottomShape);
				// Lengths are divided by 0.001, the reverse of the 0.001 multiplier used on
				// reading. A diameter of 2.5 goes in as 2500, and 2500 read back gives 2.5.
				queue.applyDoubleValue(m_nextTV4TankInfo.bottomRadius / 0.001);
				queue.applyDoubleValue(m_nextTV4TankInfo.bottomCornerRadius / 0.001);
				queue.applyDoubleValue(m_nextTV4TankInfo.diameter / 0.001);
				queue.applyDoubleValue(m_nextTV4TankInfo.length / 0.001);
				queue.applyDoubleValue(m_nextTV4TankInfo.totalVolume, 1.0);
				queue.skipParams(3);
				// The filling limit is scaled by 100 and read back with 0.01, so 0.85 goes in as
				// 85.
				queue.applyDoubleValue(m_nextTV4TankInfo.fillingLimit / 0.01);
				queue.applyDoubleValue(m_nextTV4TankInfo.lengthOfMeasuringLine, 1000.0);
				queue.skipParams(33);
				
				// A null vehicle flag counts as not a vehicle and writes "0".
				queue.applyStringValue(m_nextTV4TankInfo.isTransportVehicle == true ? "1" : "0");

				// Weights are written only for a vehicle. Otherwise all three items are skipped
				// and keep whatever values the list already held.
				if(m_nextTV4TankInfo.isTransportVehicle == true)
				{
					queue.applyIntValue(m_nextTV4TankInfo.permissibleTotalWeight, 1);
					queue.applyIntValue(m_nextTV4TankInfo.ownWeight, 1);
					queue.skipParams(1);
				}
				else
				{
					queue.skipParams(3);
				}
				
				// The device number is one less than the enum value, and onUpdateToSIF adds 1
				// back. NONE has no device number, so it is skipped.
				if(m_nextTV4TankInfo.volumeAt20MA != EVolumeAt20MA.NONE)
				{
					queue.applyIntValue((int)m_nextTV4TankInfo.volumeAt20MA - 1);
				}
				else
				{
					queue.skipParams(1);
				}

				queue.applyStringValue(m_nextTV4TankInfo.label);
				queue.applyIntValue((int)m_nextTV4TankInfo.lowerPressurePipePosition);
				queue.applyDoubleValue(m_nextTV4TankInfo.lowerPressurePipePositionFactorX, 1.0);
				
				// Runs after all tank items are applied, so it works on the list with the new
				// values already in place.
				CMediaFactory.updateContainerData(a_params, a_applicationInfo, EKnownParameters.DIAMETER_HEIGHT, 0);
				
				applicationRemoteControl.fireEvents(true);
			}
		}
		#endregion
		
		#region CBaseSIFDataCore.onUpdateToSIF() abstract method implementation
		protected override void onUpdateToSIF(IList<ITreeItem> a_params,
		                                        IApplicationInfo a_applicationInfo)
		{
			CTrovisTreeItemsQueue queue = new CTrovisTreeItemsQueue(a_params);
			
			queue.skipParams(1);
			EContainerType containerType = (EContainerType)queue.dequeueIntValue();
			EContainerBottomShape bottomShape = (EContainerBottomShape)queue.dequeueIntValue();
			double bottomRadius = queue.dequeueDoubleValue() * 0.001;
			double bottomCornerRadius = queue.dequeueDoubleValue() * 0.001;
			double diameter = queue.dequeueDoubleValue() * 0.001;
			double length = queue.dequeueDoubleValue() * 0.001;
			double totalVolume = queue.dequeueDoubleValue();
			queue.skipParams(3);
			double fillingLimit = queue.dequeueDoubleValue() * 0.01;
			double lengthOfMeasuringLine = queue.dequeueDoubleValue() * 0.001;
			queue.skipParams(33);
			// Any text other than "1" counts as false.
			bool isTransportVehicle = queue.dequeueStringValue() == "1";
			// Both weights are read whether or not the tank is a vehicle.
			int permissibleTotalWeight = queue.dequeueIntValue();
			int ownWeight = queue.dequeueIntValue();
			queue.skipParams(1);
			// Adds 1 to undo the - 1 used when writing; for example, device value 0 becomes enum
			// value 1.
			EVolumeAt20MA volumeAt20MA = (EVolumeAt20MA)(queue.dequeueIntValue() + 1);
			string label = queue.dequeueStringValue();
			ELowerPressurePipePosition lowerPressurePipePosition = (ELowerPressurePipePosition)queue.dequeueIntValue();
			double lowerPressurePipePositionFactorX = queue.dequeueDoubleValue();

			// Turns the container type back into the angle code that
			// CUserDatabaseTankInfo.containerType decodes. Any type not listed here, including
			// HORIZONTAL_CYLINDER, keeps angle 0.
			double angle = 0;
			switch (containerType)
			{
			    case EContainerType.BALL:
			      angle = -1;
			      break;
			    case EContainerType.CHARACTERISTIC:
			      angle = 100;
			      break;
			    case EContainerType.VERTICAL_CYLINDER:
			      angle = 90;
			      break;
			}
			
			// Builds a new record instead of changing the old one in place; it counts as valid
			// only when no dequeued item was invalid.
			m_currentTV4TankInfo = new CUserDatabaseTankInfo()
			{
				angle = angle,
				bottomCornerRadius = bottomCornerRadius,
				bottomRadius = bottomRadius,
				bottomShape = bottomShape,
				diameter = diameter,
				fillingLimit = fillingLimit,
				isTransportVehicle = isTransportVehicle,
				isValid = queue.invalidDeqeuedItemsCount == 0,
				label = label,
				length = length,
				lengthOfMeasuringLine = lengthOfMeasuringLine,
				mediaId = "",
				ownWeight = ownWeight,
				permissibleTotalWeight = permissibleTotalWeight,
				volumeAt20MA = volumeAt20MA,
				totalVolume = totalVolume,
				lowerPressurePipePosition = lowerPressurePipePosition,
				lowerPressurePipePositionFactorX = lowerPressurePipePositionFactorX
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
		
		#region IUserDatabaseTanksInfoTrovisViewService interface methods implementation
		/// <summary>
		/// Returns null until onUpdateToSIF has run at least once.
		/// </summary>
		public CUserDatabaseTankInfo GetCurrentTankInfo()
		{
			return m_currentTV4TankInfo;
		}

		/// <summary>
		/// A null record is ignored. The lock keeps the swap from overlapping onUpdateFromSIF,
		/// which reads the next record under the same lock.
		/// </summary>
		public void SetCurrentTankInfo(CUserDatabaseTankInfo a_tankInfo)
		{
			if(a_tankInfo is null) return;
			lock (m_lockObject)
			{
					m_nextTV4TankInfo = a_tankInfo;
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
		/// Holds the record last read from the parameters; GetCurrentTankInfo returns it.
		/// </summary>
		CUserDatabaseTankInfo m_currentTV4TankInfo;
		/// <summary>
		/// Holds the record to write on the next onUpdateFromSIF; only SetCurrentTankInfo sets it.
		/// </summary>
		CUserDatabaseTankInfo m_nextTV4TankInfo;
	}
}
