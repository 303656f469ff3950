/*
 * Plain value struct of server settings and limits, as returned by getServerProperties. All fields
 * are public, and assignment copies every field.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    public struct TServerProperties
    {
        public int nServerCommandDelay;
        public bool bAdditionalServices;
        public bool bWebServer;
        public bool bMultiSCM;
        public int nMaxGroups;
        public int nMaxItems;
        public string strServer;
        public string strComputerName;
        public string strUserName;
        public bool bReadOnly;
    }
}
