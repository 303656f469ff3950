/*
 * Extends the 300 object with CMedium310 media, each carrying its own limitInPercent that further
 * caps the container's volume limit. GetSCN and GetUCW use the smaller of the two limits. Outside
 * MCN mode, the reference height also uses it, and updateMediumData folds the medium limit into
 * the mix ratio, so the figures handed to setInfoData agree with one another. Slots are read
 * through getMedium310, which casts each one to CMedium310.
 */
using System;

namespace IXRIRIO.Trovis5006_TV4
{
    class CObject5006_310 : CObject5006_300
    {
        internal CObject5006_310()
            : base()
        {
        }

        /// <summary>
        /// Fills every slot with CMedium310 so that the getMedium310 casts hold; the base
        /// constructor calls this override, not the 300 one.
        /// </summary>
        protected override void initialize()
        {
            this.m_medium1 = new CMedium310();
            this.m_medium2 = new CMedium310();
            this.m_medium3 = new CMedium310();
            this.m_medium4 = new CMedium310();
        }

        /// <summary>
        /// Get Medium with base access.
        /// </summary>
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
        /// Get Medium with 310 access.
        /// </summary>
        internal CMedium310 getMedium310(int a_nID)
        {
            switch (a_nID)
            {
                case 1: return (CMedium310)this.m_medium1;
                case 2: return (CMedium310)this.m_medium2;
                case 3: return (CMedium310)this.m_medium3;
                case 4: return (CMedium310)this.m_medium4;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Accepting only CMedium310 keeps the getMedium310 casts valid.
        /// </summary>
        internal void setMedium(int a_nID, CMedium310 a_medium)
        {
            switch (a_nID)
            {
                case 1: this.m_medium1 = a_medium;
                    break;
                case 2: this.m_medium2 = a_medium;
                    break;
                case 3: this.m_medium3 = a_medium;
                    break;
                case 4: this.m_medium4 = a_medium;
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        protected override double GetUCW(int a_nMediumID)
        {
            var medium = this.getMedium310(a_nMediumID);
            double dResult = 0.0;
            // dMaxOperating ends up as the smaller of the container and medium limits.
            double dMaxOperating = this.container.limitVolumeInPercent;
            if ( medium.limitInPercent < this.container.limitVolumeInPercent)
                dMaxOperating = medium.limitInPercent;

            if (this.container.IsMCN())
            {
                // Unlike the base version, this recomputes the operating percent rather than
                // reading limitOperatingInPercent, so it does not depend on updateMediumData
                // having run. Limit 80, mix 0.5 and RRho_FL 1.0 give 40, capped by dMaxOperating;
                // with MCN 1000 the result is 1000 * 40 / 100 = 400.
                var dLimitN = (int)(this.container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
                var dLimit_Operating = dMaxOperating;
                if (dLimitN < dMaxOperating)
                    dLimit_Operating = dLimitN;
                dResult = this.GetMCN(a_nMediumID) * dLimit_Operating / 100.0;
            }
            else
            {
                // Scales the ratio by the container limit over the medium limit; for example a
                // container limit of 80, a medium limit of 40 and a ratio of 0.3 gives 60.
                var dLimitN = (int)((100 * this.container.limitVolumeInPercent * medium.RRho_FL_mix) / medium.limitInPercent / medium.RRho_FL + 0.01);
                var dLimit_Operating = 100.0;
                if (dLimitN < 100.0)
                    dLimit_Operating = dLimitN;
                // Scales GetSCN, which already applies the smaller limit, by the capped percent.
                dResult = this.GetSCN(a_nMediumID) * dLimit_Operating / 100.0;
            }
            return dResult;
        }

        /// <summary>
        /// Get the Deltapressure.
        /// </summary>
        /// <param name="a_h">The height.</param>
        protected override double GetDP(int a_nMediumID, double a_h)
        {
            var medium = this.getMedium310(a_nMediumID);
            return medium.GetDP(a_h, this.container.GetH(), this.container300.Hs);
        }

        /// <summary>
        /// Outside MCN mode, when the medium limit is below the container limit, the height is the
        /// filling height at that share of the S-factor-scaled volume. V 10, s 1 and limit 50 give
        /// GetFillingHeight(5).
        /// </summary>
        public override double getReferenceHeight(int a_nMedium)
        {
            var hmark = base.getReferenceHeight(a_nMedium);
            var medium = this.getMedium310(a_nMedium);

            if (!this.container300.IsMCN() && medium.limitInPercent < this.container300.limitVolumeInPercent)
            {
                var V = this.container.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor();
                hmark = this.container.GetFillingHeight(medium.limitInPercent * V / 100.0);
            }
            return hmark;
        }

        protected override double GetSCN(int a_nMediumID)
        {
            // Takes the lower of the two limits: a container limit of 80 against a medium limit of
            // 60 gives 0.6 * GetMCN.
            var max_Limit_Operating = this.container.limitVolumeInPercent;
            var medium = getMedium310(a_nMediumID);
            if (max_Limit_Operating > medium.limitInPercent)
                max_Limit_Operating = medium.limitInPercent;
            
            var dResult = max_Limit_Operating / 100.0 * this.GetMCN(a_nMediumID);
            return dResult;
        }

        internal override void updateMediumData(System.Collections.Generic.IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        {
            var nMedium = a_params[a_nOffset].intValue;
            a_nOffset++;

            var medium = this.getMedium310(nMedium);
            var lLimitInPercent = medium.limitInPercent;
            if (this.container.IsMCN())
            {
                // In MCN mode the ratio percent is capped at the medium's own limit instead of
                // 100, then the mix is rebuilt from the stored integer percent.
                var dLimitN = (int)(this.container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
                medium.limitOperatingInPercent = (int)lLimitInPercent;
                if (dLimitN < lLimitInPercent)
                    medium.limitOperatingInPercent = dLimitN;
                medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / this.container.limitVolumeInPercent;
            }
            else // Normdichte
            {
                // The mix is rebuilt with the inverse of this scaling, so the ratio survives the
                // round trip. Container 90, medium 45 and ratio 0.5 give 100, and 1.0 * 100 * 45 /
                // 90 / 100 returns 0.5 times RRho_FL.
                var dLimitN = (int)((100 * this.container.limitVolumeInPercent * medium.RRho_FL_mix) / lLimitInPercent / medium.RRho_FL + 0.01);
                medium.limitOperatingInPercent = 100;
                if (dLimitN < 100.0)
                    medium.limitOperatingInPercent = dLimitN;
                medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent * medium.limitInPercent / this.container.limitVolumeInPercent / 100.0;
            }
            medium.setInfoData(this.GetMCN(nMedium), this.GetSCN(nMedium), this.GetUCW(nMedium), this.GetDP(nMedium, 0), this.GetDP(nMedium, this.getReferenceHeight(nMedium)));
            medium.UpdateData(a_params, ref a_nOffset);
        }

        /// <summary>
        /// Returns the container limit in MCN mode; otherwise it returns that limit relative to the
        /// medium's own, so 80 over 40 gives 200.
        /// </summary>
        internal double getRate(int a_nMedium)
        {
            var dMax = this.container300.limitVolumeInPercent;
            if (this.container300.IsMCN())
                return dMax;
            var medium = this.getMedium310(a_nMedium);
            return 100.0 * dMax / medium.limitInPercent;
        }
    }
}
