/*
 * Holds one medium record, with change notification on each property, passed between the media SIF
 * and the view service. Setting densityCalculation also notifies mediumForDensityCorrection,
 * because that getter reports Unknown while the calculation is MANUAL. Equality compares a hash of
 * the concatenated text of every data property except isValid.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
	public class CUserDatabaseMediumInfo : CNotifyPropertyChangedObject
	{
		public double containerDensity
		{
			get { return m_containerDensity; }
			set { setProperty(ref m_containerDensity, value); }
		}

		/// <summary>
		/// Raises a second change event for mediumForDensityCorrection, because the value that
		/// property shows depends on this one.
		/// </summary>
		public EDensityCalculation densityCalculation
		{
			get { return m_densityCalculation; }
			set { 
				setProperty(ref m_densityCalculation, value); 
				raisePropertyChangedEvent(nameof(mediumForDensityCorrection));
			}
		}

		public double fluidDensity
		{
			get { return m_fluidDensity; }
			set { setProperty(ref m_fluidDensity, value); }
		}

		public string gas
		{
			get { return m_gas; }
			set { setProperty(ref m_gas, value); }
		}

		public bool isValid
		{
			get { return m_isValid; }
			set { setProperty(ref m_isValid, value); }
		}

		public string mediaId
		{
			get { return m_mediaId; }
			set { setProperty(ref m_mediaId, value); }
		}

		public string manufacturer
		{
			get { return m_manufacturer; }
			set { setProperty(ref m_manufacturer, value); }
		}

		/// <summary>
		/// Setting MANUAL keeps the stored medium but makes this getter return Unknown. Switching
		/// to another calculation returns the stored medium again.
		/// </summary>
		public EDensityMedium mediumForDensityCorrection
		{
			get
			{
				if (densityCalculation is EDensityCalculation.MANUAL)
				{
					return EDensityMedium.Unknown;
				}
				return m_mediumForDensityCorrection;
			}
			set
			{
				setProperty(ref m_mediumForDensityCorrection, value);
			}
		}

		public double measuringLineDensity
		{
			get { return m_measuringLineDensity; }
			set { setProperty(ref m_measuringLineDensity, value); }
		}

		public double mixedDensity
		{
			get { return m_mixedDensity; }
			set { setProperty(ref m_mixedDensity, value); }
		}

		public double? operatingFillingLimit
		{
			get { return m_operatingFillingLimit; }
			set { setProperty(ref m_operatingFillingLimit, value); }
		}

		public double operatingPressure
		{
			get { return m_operatingPressure; }
			set { setProperty(ref m_operatingPressure, value); }
		}

		public double? shrinkFactor
		{
			get { return m_shrinkFactor; }
			set { setProperty(ref m_shrinkFactor, value); }
		}

		public double standardGasDensity
		{
			get { return m_standardGasDensity; }
			set { setProperty(ref m_standardGasDensity, value); }
		}

		/// <summary>
		/// Two records are equal when their hashes match. isValid is not part of the hash, so a
		/// valid record and an invalid one with the same data compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var medium = obj as CUserDatabaseMediumInfo;
			return medium != null &&
				   GetHashCode() == medium.GetHashCode();
		}

		public override int GetHashCode()
		{
			// Concatenates the property values into one string and hashes that string; null
			// members add no text. The mediumForDensityCorrection getter is used here, so under
			// MANUAL any stored medium hashes as Unknown.
			return string.Concat(new object[] {
				containerDensity,
				densityCalculation,
				fluidDensity,
				gas,
				manufacturer,
				measuringLineDensity,
				mediaId,
				mediumForDensityCorrection,
				mixedDensity,
				operatingFillingLimit,
				operatingPressure,
				shrinkFactor,
				standardGasDensity
			}).GetHashCode();
		}

		double m_containerDensity;
		EDensityCalculation m_densityCalculation;
		double m_fluidDensity;
		string m_gas;
		/// <summary>
		/// New records start valid; the SIF reader sets this flag from its count of invalid items.
		/// </summary>
		bool m_isValid = true;
		string m_manufacturer;
		double m_measuringLineDensity;
		string m_mediaId;
		EDensityMedium m_mediumForDensityCorrection;
		double m_mixedDensity;
		double? m_operatingFillingLimit;
		double m_operatingPressure;
		double? m_shrinkFactor;
		double m_standardGasDensity;
	}
}
