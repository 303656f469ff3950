/*
 * Specialises the object for a CContainer300 and CMedium300 media, whose pressure and GL density
 * calculations also take the container's Hs. initialize fills every slot with CMedium300 so that
 * the getMedium300 casts hold, and setMedium accepts only that type to keep it so. The tree-item
 * walk covers six items instead of five, keyed to filling-level, flow and pressure-difference
 * modes. Extra methods flag a flow-counter fill-time warning and publish the getH16 and getV16
 * values. The inherited updateMediumData runs unchanged and reaches this class's GetDP through
 * virtual dispatch.
 */
using System;
using System.Collections.Generic;


namespace IXRIRIO.Trovis5006_TV4
{
    class CObject5006_300 : CObject5006
    {
        internal override CContainer container
        {
            get
            {
                return m_container;
            }
        }

        /// <summary>
        /// Returns the same CContainer300 instance as container, typed to expose getH16 and getV16.
        /// </summary>
        internal CContainer300 container300
        {
            get
            {
                return m_container;
            }
        }

        /// <summary>
        /// Field initializers run before the base constructor, so this container exists from the
        /// start of construction.
        /// </summary>
        private CContainer300 m_container = new CContainer300();

        internal CObject5006_300()
            : base()
        {
        }

        /// <summary>
        /// Refills the slots with CMedium300 instances; the getMedium300 casts would throw
        /// InvalidCastException if a slot held a plain CMedium.
        /// </summary>
        protected override void initialize()
        {
            this.m_medium1 = new CMedium300();
            this.m_medium2 = new CMedium300();
            this.m_medium3 = new CMedium300();
            this.m_medium4 = new CMedium300();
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

        internal CMedium300 getMedium300(int a_nID)
        {
            switch (a_nID)
            {
                case 1: return (CMedium300)this.m_medium1;
                case 2: return (CMedium300)this.m_medium2;
                case 3: return (CMedium300)this.m_medium3;
                case 4: return (CMedium300)this.m_medium4;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        internal void setMedium(int a_nID, CMedium300 a_medium)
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
        /// <summary>
        /// Flags six consecutive items, one more than the base walk. As there, expert mode only
        /// clears bits.
        /// </summary>
        internal override void UpdateTreeItems(int a_nUserLevel, TOperatingMode a_nOperatingMode, IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        {
            bool bExpertMode = a_nUserLevel == 2;
            if (!bExpertMode)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~(CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED);
            }
            a_nOffset++;

            // Items two and three toggle only DISABLED, which is set outside expert mode when
            // CMain.isOperatingModeFillingLevel holds for the mode.
            if (!bExpertMode && CMain.isOperatingModeFillingLevel( a_nOperatingMode))
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            a_nOffset++;
            bool isOperatingModeFillingLevel = CMain.isOperatingModeFillingLevel(a_nOperatingMode);
            if (!bExpertMode && isOperatingModeFillingLevel)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            a_nOffset++;
            if (!bExpertMode && isOperatingModeFillingLevel)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~(CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED);
            }
            a_nOffset++;
            // Both the plain flow-rate mode and the flow-rate-counter mode count as flow for the
            // fifth item.
            var isOperatingModeFlow = a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE || a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE_COUNTER;
            if (!bExpertMode && isOperatingModeFlow)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~(CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED);
            }
            a_nOffset++;

            // The sixth item is keyed to MODE_PRESSURE_DIFF.
            if (!bExpertMode && a_nOperatingMode == TOperatingMode.MODE_PRESSURE_DIFF)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~(CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED);
            }
            a_nOffset++;
        }

        /// <summary>
        /// Uses getMedium300 to reach the GetDP overload that also takes the container's Hs.
        /// </summary>
        protected override double GetDP(int a_nMediumID, double a_h)
        {
            var medium = this.getMedium300(a_nMediumID);
            return medium.GetDP(a_h, this.m_container.GetH(), this.m_container.Hs);
        }

        /// <summary>
        /// Delegates entirely to the base, whose virtual calls still dispatch to this class's GetDP
        /// and SetDensity-related overrides.
        /// </summary>
        internal override void updateMediumData(IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        {
            base.updateMediumData(a_params, ref a_nOffset);
        }

        /// <summary>
        /// Same unit test and call order as the base version, except that GL is set with Hs as an
        /// extra argument.
        /// </summary>
        internal override void SetDensity(int a_nMedium)
        {
            var medium = this.getMedium300(a_nMedium);
            var hCont = this.container.GetH() * medium.getSFactor();
            var hRef = this.container.get_hRef(medium.getSFactor());
            var vRef = this.container.get_vRef(medium.getSFactor());
            var unit = medium.GetUnit();
            if (unit == TMediumUnit.UNIT_BAR_GR || unit == TMediumUnit.UNIT_L)
            {
                medium.Set_rho_GB(hRef);
                medium.Set_rho_GL(hCont, this.m_container.Hs);
            }
            else
            {
                medium.Set_rho_FL(vRef);
                medium.Set_rho_GB(hRef);
                medium.Set_rho_GL(hCont, this.m_container.Hs);
            }
        }

        /// <summary>
        /// Always consumes two items. In MODE_FLOW_RATE_COUNTER it reads a rate from the first and
        /// flags the second; in any other mode it skips the first and clears VISIBLE and DISABLED
        /// on the second. Returns true unless the computed filling time exceeds 2.
        /// </summary>
        internal Boolean updateFlowCounter(IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset, TOperatingMode a_nOperatingMode)
        {
            Boolean bMinFullStateValid = true;
            if (a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE_COUNTER)
            {
                var fValue = a_params[a_nOffset].doubleValue;
                a_nOffset++;
                // Fill time is medium 1's MCN divided by the rate. With MCN 120 and a per-minute
                // unit, a rate of 1 gives 120 / 60 = 2, which is still valid, while a rate of 0.5
                // gives 4 and raises the warning. A rate of 0 yields an infinite or NaN time, and
                // either one fails the <= 2 test.
                double dFillingTime = this.GetMCN(1) / fValue;
                // Relies on enum ordering: units ordered below NUNIT_N_M3_MIN keep the quotient,
                // and the rest are divided by 60.
                if (this.getMedium(1).NUnit < TMediumNUnits.NUNIT_N_M3_MIN)
                {
                    dFillingTime /= 1; // hourly rates already give the time in hours
                }
                else
                {
                    dFillingTime /= 60;
                }
                bMinFullStateValid = dFillingTime <= 2;
                a_params[a_nOffset].parameterFlags |= CoreObjects.TParameterFlags.PARAMETERFLAG_VISIBLE | CoreObjects.TParameterFlags.PARAMETERFLAG_DISABLED;
                if (!bMinFullStateValid)
                {
                    a_params[a_nOffset].parameterFlags |= CoreObjects.TParameterFlags.PARAMETERFLAG_WARNING;
                }
                else
                {
                    a_params[a_nOffset].parameterFlags &= ~CoreObjects.TParameterFlags.PARAMETERFLAG_WARNING;
                }
                a_nOffset++;
            }
            else
            {
                a_nOffset++;
                a_params[a_nOffset].parameterFlags &= ~(CoreObjects.TParameterFlags.PARAMETERFLAG_VISIBLE | CoreObjects.TParameterFlags.PARAMETERFLAG_DISABLED);
                a_nOffset++;
            }
            return bMinFullStateValid;
        }
        /// <summary>
        /// Writes getH16 then getV16 into two consecutive items and advances past both.
        /// </summary>
        internal void updateExpertData(IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset) 
        {
            a_params[a_nOffset].doubleValue = this.container300.getH16();
            a_nOffset++;
            a_params[a_nOffset].doubleValue = this.container300.getV16();
            a_nOffset++;
        }
    }
}
