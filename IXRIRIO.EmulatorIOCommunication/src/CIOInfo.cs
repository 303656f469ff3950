/*
 * Holds one IO's description and current value, raising ioInfoChanged only when a descriptive
 * property actually changes. Assigning Value raises no event.
 */
using System;

namespace IXRIRIO.EmulatorIOCommunication
{
	public class CIOInfo : IIOInfo
	{
		public event EventHandler ioInfoChanged;

		private string m_strName = "";
		public string name
		{
			get
			{
				return m_strName;
			}
			set
			{
				if (m_strName != value)
				{
					m_strName = value;
					onIOInfoChanged();
				}
			}
		}

		private string m_strUnit = "";
		public string unit
		{
			get
			{
				return m_strUnit;
			}
			set
			{
				if (m_strUnit != value)
				{
					m_strUnit = value;
					onIOInfoChanged();
				}
			}
		}

		private double m_fValue;
		public double Value
		{
			get { return m_fValue; }
			set
			{
				m_fValue = value;
			}
		}

		/// <summary>
		/// Starts as NaN and is compared with compareDoubles, so setting NaN over NaN raises no
		/// event.
		/// </summary>
		private double m_fMin = double.NaN;
		public double min
		{
			set
			{
				if (!CDeviceCommunication.compareDoubles(m_fMin, value))
				{
					m_fMin = value;
					onIOInfoChanged();
				}
			}
			get
			{
				return m_fMin;
			}
		}

		private double m_fMax = double.NaN;
		public double max
		{
			set
			{
				if (!CDeviceCommunication.compareDoubles(m_fMax, value))
				{
					m_fMax = value;
					onIOInfoChanged();
				}
			}
			get
			{
				return m_fMax;
			}
		}

		private byte m_nDecimalPlaces;
		public byte decimalPlaces
		{
			get { return m_nDecimalPlaces; }
			set
			{
				if (m_nDecimalPlaces != value)
				{
					m_nDecimalPlaces = value;
					onIOInfoChanged();
				}
			}
		}

		/// <summary>
		/// New instances default to inputs; sendReceive sets the direction explicitly after each
		/// read.
		/// </summary>
		private bool m_bIsInput = true;
		public bool isInput
		{
			get
			{
				return m_bIsInput;
			}
			set
			{
				if (m_bIsInput != value)
				{
					m_bIsInput = value;
					onIOInfoChanged();
				}
			}
		}

		protected virtual void onIOInfoChanged()
		{
			if (ioInfoChanged != null)
				ioInfoChanged(this, EventArgs.Empty);
		}
	}
}
