/*
 * Holds tag and flow display strings as read-only pairs of a label text and its value, two legend
 * text/value pairs, and per-gas data for nine entries: a name array and four jagged tables. Each
 * property only returns its private field. Nothing inside the class assigns a field after its
 * initializer, and the empty constructor adds no setup.
 */
using System.ComponentModel;

namespace IXRIRIO.Trovis5006_TV4
{
    public class CESSPTAGName : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the readonly key in m_sspTAGName, unlike the other properties, which return
        /// mutable private fields.
        /// </summary>
        public string TAGName
        {
            get  {  return m_sspTAGName; }
        }

        public string TAGText
        {
            get { return m_TAGText; }
        }

        public string TAGTextValue
        {
            get { return m_TAGTextValue; }
        }

        public string TAGNameValue
        {
            get { return m_TAGNameValue; }
        }

        public string flowMediumName
        {
            get { return m_flowMediumName; }
        }

        public string flowMediumNameValue
        {
            get { return m_flowMediumNameValue; }
        }

        public string flowMediumUnit
        {
            get { return m_flowMediumUnit; }
        }

        public string flowMediumUnitValue
        {
            get { return m_flowMediumUnitValue; }
        }

        public string flowMCN
        {
            get { return m_flowMCN; }
        }

        public string flowMCNValue
        {
            get { return m_flowMCNValue; }
        }

        public string flowDP0
        {
            get { return m_flowDP0; }
        }

        public string flowDP0Value
        {
            get { return m_flowDP0Value; }
        }

        public string flowDP100
        {
            get { return m_flowDP100; }
        }

        public string flowDP100Value
        {
            get { return m_flowDP100Value; }
        }

        public string flowPTank
        {
            get { return m_flowPTank; }
        }

        public string flowPTankValue
        {
            get { return m_flowPTankValue; }
        }

        public string legendText1
        {
            get { return m_legendText1; }
        }

        public string legendValue1
        {
            get { return m_legendValue1; }
        }

        public string legendText2
        {
            get { return m_legendText2; }
        }

        public string legendValue2
        {
            get { return m_legendValue2; }
        }
        
        /// <summary>
        /// All nine name slots start as null strings until assigned.
        /// </summary>
        public string[] a_gasName
        {
            get  {  return m_gasName; }
        }

        /// <summary>
        /// Each medium table has nine outer rows whose inner arrays start null, so a row must be
        /// allocated before any cell in it is read or written.
        /// </summary>
        public string[][] a_gasMediumData1
        {
            get  {  return m_gasMediumData1; }
        }

        public string[][] a_gasMediumData2
        {
            get  {  return m_gasMediumData2; }
        }

        public string[][] a_gasMediumData3
        {
            get  {  return m_gasMediumData3; }
        }

        public string[][] a_gasMediumData4
        {
            get  {  return m_gasMediumData4; }
        }

        /// <summary>
        /// Fixed key string exposed by TAGName; being readonly, it can only be set here or in a
        /// constructor.
        /// </summary>
        public readonly string m_sspTAGName = "ESSPTAGName";     // ESSP  name of TAG

        private string m_TAGText;
        /// <summary>
        /// Value fields start as the marker "NONE" while their paired text fields start null. An
        /// unset value therefore shows the marker, and an unset label has no text.
        /// </summary>
        private string m_TAGTextValue = "NONE";
        private string m_TAGNameValue = "NONE";

        private string m_flowMediumName;
        private string m_flowMediumNameValue = "NONE";
        private string m_flowMediumUnit;
        private string m_flowMediumUnitValue = "NONE";

        private string m_flowMCN;
        private string m_flowMCNValue = "NONE";

        private string m_flowDP0;
        private string m_flowDP0Value = "NONE";
        private string m_flowDP100;
        private string m_flowDP100Value = "NONE";
        private string m_flowPTank;
        private string m_flowPTankValue = "NONE";

        private string m_legendText1;
        private string m_legendValue1= "NONE";
        private string m_legendText2;
        private string m_legendValue2 = "NONE";

        /// <summary>
        /// Nine entries per gas array, the same row count the overview window uses for its gas
        /// table.
        /// </summary>
        private string[] m_gasName = new string[9];
        private string[][] m_gasMediumData1 = new string[9][];
        private string[][] m_gasMediumData2 = new string[9][];
        private string[][] m_gasMediumData3 = new string[9][];
        private string[][] m_gasMediumData4 = new string[9][];

        public CESSPTAGName()
        {
        }
    }
}
