/*
 * Builds data-core objects for a multi-SIF host by matching the assembly name, ignoring case, and
 * then the exact type name.
 */
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovisCommonSIF;
using System;

namespace IXRIRIO.StandardTrovis5007_TV4 {
  public class CMediaMultiSIF : CMultiSIF {
    protected override CBaseSIFDataCore onCreateDataCoreObject(CMultiSIFComponentsInfo a_multiSifComponentsInfo) {
      if (a_multiSifComponentsInfo.sifAssemblyName.Equals("Trovis5007_TV4.dll", StringComparison.InvariantCultureIgnoreCase)) {
        switch (a_multiSifComponentsInfo.sifDataCoreTypeName) {
          case "CContainerDrawingSIF":
            return new CContainerDrawingSIF();
          case "CUserDatabaseTanksSIF":
            return new CUserDatabaseTanksSIF();
        }
      }

      // Null covers both an unknown assembly and an unmatched type name in the matching assembly.
      return null;
    }
  }
}
