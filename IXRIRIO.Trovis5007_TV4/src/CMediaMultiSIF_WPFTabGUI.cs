/*
 * Supplies child GUI components for a multi-SIF tab. When the assembly name is
 * "Trovis5007_TV4.dll", compared without regard to case, the GUI type name selects one of two WPF
 * GUI classes.
 */
using System;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.Trovis5007_TV4
{
    //INSTANCE
    public class CMediaMultiSIF_WPFTabGUI : CMultiSIF_WPFTabGUI
    {
        #region Methods
        protected override IfSIF4GUI onCreateGuiChild(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            if (a_multiSifComponentsInfo.sifAssemblyName.Equals("Trovis5007_TV4.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                switch (a_multiSifComponentsInfo.sifGuiTypeName)
                {
                    case "CContainerDrawingSIF_WPFGUI":
                        return new Containers.CContainerDrawingSIF_WPFGUI();

                    case "CUserDatabaseTanksSIF_WPFGUI":
                        return new UserDatabase.CUserDatabaseTanksSIF_WPFGUI();   
                }
            }

            // Other assemblies and unknown type names yield null.
            return null;
        }
        #endregion
    }
}
