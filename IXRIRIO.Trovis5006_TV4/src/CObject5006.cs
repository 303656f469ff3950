/*
 * Holds four media, numbered 1 to 4, against one container. From the container's volume, heights
 * and limits, each scaled by a medium's S factor, it derives per-medium figures. Subclasses supply
 * the container and the id-to-medium lookup; the constructor's call to the virtual initialize
 * fills the medium slots before any subclass constructor body runs. The parameter-tree methods
 * share one list and a ref offset: each reads or flags a fixed run of items and steps past it, so
 * callers must invoke them in the list's layout order. updateMediumData first normalises a
 * medium's operating limit and mix ratio, then pushes the computed figures back through
 * setInfoData.
 */
using System.Collections.Generic;


namespace IXRIRIO.Trovis5006_TV4
{
    internal abstract class CObject5006
    {
        internal abstract CContainer container { get; }

        internal abstract CMedium getMedium(int a_nID);

        /// <summary>
        /// Medium slots for ids 1 to 4. Subclasses refill them in initialize with more specific
        /// medium types, and their casting lookups rely on that.
        /// </summary>
        protected CMedium m_medium1, m_medium2, m_medium3, m_medium4;

        internal CObject5006()
        {
            this.initialize();
        }

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body and must not rely on anything that body sets.
        /// </summary>
        protected virtual void initialize()
        {
            m_medium1 = new CMedium();
            m_medium2 = new CMedium();
            m_medium3 = new CMedium();
            m_medium4 = new CMedium();
        }

        internal void Set_rho_FL(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            var vRef = this.container.get_vRef(medium.getSFactor());
            medium.Set_rho_FL(vRef);
        }
        internal void Set_rho_GB(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            var hRef = this.container.get_hRef(medium.getSFactor());
            medium.Set_rho_GB(hRef);
        }
        internal void Set_rho_GL(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            var hCont = this.container.GetH() * medium.getSFactor();
            medium.Set_rho_GL(hCont);
        }

        protected double GetMF(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            var vRef = this.container.get_vRef(medium.getSFactor());
            return medium.GetMF(vRef);
        }
        internal double GetMCN(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            // A length factor s multiplies volume by s cubed, so the container volume is scaled by
            // the cube of the S factor. For V 10 and s 2 the referenced volume is 80, which is
            // then multiplied by GetMF.
            var dVolumeReferenced = container.V * medium.getSFactor() * medium.getSFactor() * medium.getSFactor();
            return dVolumeReferenced * this.GetMF(a_nMediumID);
        }

        /// <summary>
        /// Takes container.limitVolumeInPercent of GetMCN; a limit of 80 on an MCN of 80 gives 64.
        /// </summary>
        protected virtual double GetSCN(int a_nMediumID)
        {
            var max_Limit_Operating = container.limitVolumeInPercent;
            var dResult = max_Limit_Operating / 100.0 * this.GetMCN(a_nMediumID);
            return dResult;
        }

        protected virtual double GetUCW(int a_nMediumID)
        {
            var medium = getMedium(a_nMediumID);
            var vreferenced = container.get_vRef(medium.getSFactor());
            // Reads medium.limitOperatingInPercent, so the result depends on updateMediumData
            // having already set that field for this medium.
            var dResult = medium.limitOperatingInPercent / 100.0 * vreferenced * this.GetMF(a_nMediumID);
            return dResult;
        }

        protected virtual double GetDP(int a_nMediumID, double a_h)
        {
            var medium = getMedium(a_nMediumID);
            return medium.GetDP(a_h, container.GetH());
        }

        /// <summary>
        /// Consumes the medium id item, then lets the medium read its own following items and
        /// advance the offset further.
        /// </summary>
        internal void ExtractMediumData(IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        {
            var nID = a_params[a_nOffset].intValue;
            a_nOffset++;

            var medium = getMedium(nID);
            medium.ExtractData(a_params, ref a_nOffset);
        }

        /// <summary>
        /// Flags exactly five consecutive items and leaves the offset past them. User level 2
        /// counts as expert mode, in which items only ever have bits cleared, never set.
        /// </summary>
        internal virtual void UpdateTreeItems(int a_nUserLevel, TOperatingMode a_nOperatingMode, IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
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

            // The second and third items only toggle DISABLED; their VISIBLE bit is left as it
            // was.
            if (!bExpertMode && a_nOperatingMode == TOperatingMode.MODE_NONE)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            a_nOffset++;
            if (!bExpertMode && a_nOperatingMode == TOperatingMode.MODE_NONE)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            a_nOffset++;
            if (!bExpertMode && a_nOperatingMode == TOperatingMode.MODE_NONE)
            {
                a_params[a_nOffset].treeItemFlags |= CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED;
            }
            else
            {
                a_params[a_nOffset].treeItemFlags &= ~(CoreObjects.TTreeItemFlags.TREEITEMFLAG_VISIBLE | CoreObjects.TTreeItemFlags.TREEITEMFLAG_DISABLED);
            }
            a_nOffset++;
            // The fifth item is keyed to MODE_FLOW_RATE rather than MODE_NONE.
            if (!bExpertMode && a_nOperatingMode == TOperatingMode.MODE_FLOW_RATE)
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
        /// Returns container.Hmark, or the full height GetH when the container is in MCN mode.
        /// </summary>
        public virtual double getReferenceHeight(int a_nMedium)
        {
            var hmark = this.container.Hmark;
            if (this.container.IsMCN())
                hmark = this.container.GetH();

            return hmark;
        }
        internal virtual void updateMediumData(IList<CoreObjects.ITreeItem> a_params, ref int a_nOffset)
        {
            var nMedium = a_params[a_nOffset].intValue;
            a_nOffset++;

            var medium = getMedium(nMedium);
            if (this.container.IsMCN())
            {
                // In MCN mode the RRho_FL_mix over RRho_FL ratio is expressed against the
                // container limit. The 0.01 added before truncation keeps a product such as
                // 39.9999 from dropping to 39. With limit 80, mix 0.5 and RRho_FL 1.0 this gives
                // 40, and the mix is then rebuilt as 1.0 * 40 / 80 = 0.5 so it matches the
                // truncated percent.
                var dLimitN = (int)(this.container.limitVolumeInPercent * medium.RRho_FL_mix / medium.RRho_FL + 0.01);
                medium.limitOperatingInPercent = dLimitN;
                medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / this.container.limitVolumeInPercent;
            }
            else
            {
                // Otherwise the percent is the ratio times 100, capped at 100. A mix of 1.2
                // against 1.0 yields 120, so the limit stays 100 and the mix is reset to equal
                // RRho_FL.
                var dLimitN = (int)((100 * medium.RRho_FL_mix) / medium.RRho_FL + 0.01);
                medium.limitOperatingInPercent = 100;
                if (dLimitN < 100)
                {
                    medium.limitOperatingInPercent = dLimitN;
                }
                medium.RRho_FL_mix = medium.RRho_FL * medium.limitOperatingInPercent / 100.0;
            }
            // Must follow the limit update because GetUCW reads limitOperatingInPercent. The
            // virtual GetSCN, GetUCW, GetDP and getReferenceHeight calls pick up subclass
            // overrides, and pressure is taken at height 0 and at the reference height.
            medium.setInfoData(this.GetMCN(nMedium), this.GetSCN(nMedium), this.GetUCW(nMedium), this.GetDP(nMedium, 0), this.GetDP(nMedium, this.getReferenceHeight(nMedium)));
            medium.UpdateData(a_params, ref a_nOffset);
        }

        internal virtual void SetDensity(int a_nMedium)
        {
            var medium = this.getMedium(a_nMedium);
            var hCont = this.container.GetH() * medium.getSFactor();
            var hRef = this.container.get_hRef(medium.getSFactor());
            var vRef = this.container.get_vRef(medium.getSFactor());
            var unit = medium.GetUnit();
            // For UNIT_BAR_GR and UNIT_L, Set_rho_FL is skipped. Otherwise it runs first, and GB
            // then GL follow in both branches.
            if (unit == TMediumUnit.UNIT_BAR_GR || unit == TMediumUnit.UNIT_L)
            {
                medium.Set_rho_GB(hRef);
                medium.Set_rho_GL(hCont);
            }
            else
            {
                medium.Set_rho_FL(vRef);
                medium.Set_rho_GB(hRef);
                medium.Set_rho_GL(hCont);
            }
        }
    }
}
