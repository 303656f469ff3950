/*
 * Concrete object using a plain CContainer and the base CMedium slots. Media ids 1 to 4 map to the
 * four slots, and any other id throws ArgumentOutOfRangeException in both lookup and replacement.
 */
using System;


namespace IXRIRIO.Trovis5006_TV4
{
    class CObject5006_200 : CObject5006
    {
        private CContainer m_container = new CContainer();
        internal CObject5006_200()
            : base()
        {

        }

        internal override CContainer container
        {
            get
            {
                return m_container;
            }
        }

        internal override CMedium getMedium(int a_nID)
        {
            switch (a_nID)
            {
                case 1: return this.m_medium1;
                case 2: return this.m_medium2;
                case 3: return this.m_medium3;
                case 4: return this.m_medium4;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Replaces a slot outright. Later calls such as GetMCN use the new medium, but nothing
        /// here recomputes its derived data.
        /// </summary>
        internal void setMedium(int a_nID, CMedium a_medium)
        {
            switch (a_nID)
            {
                case 1:
                    this.m_medium1 = a_medium;
                    break;
                case 2:
                    this.m_medium2 = a_medium;
                    break;
                case 3:
                    this.m_medium3 = a_medium;
                    break;
                case 4:
                    this.m_medium4 = a_medium;
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
