/*
 * Holds one tank record, with change notification on each property. The container type is not
 * stored but is derived from angle, which encodes it as one of four codes, so setting angle also
 * notifies containerType. Equality compares a hash of the concatenated property text, leaving out
 * isValid.
 */
using System;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.Common;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
	public class CUserDatabaseTankInfo : CNotifyPropertyChangedObject
	{
		public double angle
		{
			get { return m_angle; }
			set { 
				setProperty(ref m_angle, value);
				// containerType is computed from angle, so its listeners must hear of this change
				// too.
				raisePropertyChangedEvent(nameof(containerType));
			}
		}

		public double bottomRadius
		{
			get { return m_bottomRadius; }
			set { setProperty(ref m_bottomRadius, value); }
		}

		public double bottomCornerRadius
		{
			get { return m_bottomCornerRadius; }
			set { setProperty(ref m_bottomCornerRadius, value); }
		}

		public EContainerBottomShape bottomShape
		{
			get { return m_bottomShape; }
			set { setProperty(ref m_bottomShape, value); }
		}

		public EContainerType containerType
		{
			get 
			{
				// Matches the angle code exactly: 0 is a horizontal cylinder, 90 a vertical
				// cylinder, -1 a ball and 100 a characteristic. Any other value, such as 45 or
				// 90.5, throws, so angle must hold one of these four codes. A new record has angle
				// 0 and reads as a horizontal cylinder.
				switch (angle)
				{
				    case 0:
				      return EContainerType.HORIZONTAL_CYLINDER;
				    case 90:
				      return EContainerType.VERTICAL_CYLINDER;
				    case -1:
				      return EContainerType.BALL;
				    case 100:
				      return EContainerType.CHARACTERISTIC;
				    default:
				      throw new ArgumentException(
				        String.Format("The angle '{0}' cannot be converted to an EContainerType value!", angle));
				}
			}
		}

		public string mediaId
		{
			get { return m_mediaId; }
			set { setProperty(ref m_mediaId, value); }
		}

		public double diameter
		{
			get { return m_diameter; }
			set { setProperty(ref m_diameter, value); }
		}

		public double fillingLimit
		{
			get { return m_fillingLimit; }
			set { setProperty(ref m_fillingLimit, value); }
		}

		public bool? isTransportVehicle
		{
			get { return m_isTransportVehicle; }
			set { setProperty(ref m_isTransportVehicle, value); }
		}

		public bool isValid
		{
			get { return m_isValid; }
			set { setProperty(ref m_isValid, value); }
		}

		public string label
		{
			get { return m_label; }
			set { setProperty(ref m_label, value); }
		}

		public double length
		{
			get { return m_length; }
			set { setProperty(ref m_length, value); }
		}

		public double? lengthOfMeasuringLine
		{
			get { return m_lengthOfMeasuringLine; }
			set { setProperty(ref m_lengthOfMeasuringLine, value); }
		}

		public ELowerPressurePipePosition lowerPressurePipePosition
		{
			get { return m_lowerPressurePipePosition; }
			set { setProperty(ref m_lowerPressurePipePosition, value); }
		}

		public double? lowerPressurePipePositionFactorX
		{
			get { return m_lowerPressurePipePositionFactorX; }
			set { setProperty(ref m_lowerPressurePipePositionFactorX, value); }
		}

		public int? ownWeight
		{
			get { return m_ownWeight; }
			set { setProperty(ref m_ownWeight, value); }
		}

		public int? permissibleTotalWeight
		{
			get { return m_permissibleTotalWeight; }
			set { setProperty(ref m_permissibleTotalWeight, value); }
		}

		public double? totalVolume
		{
			get { return m_totalVolume; }
			set { setProperty(ref m_totalVolume, value); }
		}

		public EVolumeAt20MA volumeAt20MA
		{
			get { return m_volumeAt20MA; }
			set { setProperty(ref m_volumeAt20MA, value); }
		}

		/// <summary>
		/// Two records are equal when their hashes match. isValid is not hashed, and containerType
		/// is covered through angle.
		/// </summary>
		public override bool Equals(object obj)
		{
			var tank = obj as CUserDatabaseTankInfo;
			return tank != null &&
				   GetHashCode() == tank.GetHashCode();
		}

		public override int GetHashCode()
		{
			// Null nullable members, such as an unset ownWeight, add no text to the concatenation.
			return string.Concat(new object[] {
				angle,
				bottomCornerRadius,
				bottomRadius,
				bottomShape,
				diameter,
				fillingLimit,
				isTransportVehicle,
				label,
				length,
				lengthOfMeasuringLine,
				lowerPressurePipePosition,
				lowerPressurePipePositionFactorX,
				mediaId,
				ownWeight,
				permissibleTotalWeight,
				totalVolume,
				volumeAt20MA
			}).GetHashCode();
		}

		double m_angle;
		double m_bottomRadius;
		double m_bottomCornerRadius;
		EContainerBottomShape m_bottomShape;
		string m_mediaId;
		double m_diameter;
		double m_fillingLimit;
		bool? m_isTransportVehicle;
		/// <summary>
		/// Starts as true until a reader sets it from its invalid item count.
		/// </summary>
		bool m_isValid = true;
		string m_label;
		double m_length;
		double? m_lengthOfMeasuringLine;
		ELowerPressurePipePosition m_lowerPressurePipePosition;
		double? m_lowerPressurePipePositionFactorX;
		int? m_ownWeight;
		int? m_permissibleTotalWeight;
		double? m_totalVolume;
		EVolumeAt20MA m_volumeAt20MA;
	}
}
