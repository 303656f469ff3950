/*
 * Carries a password that an event handler fills in for the code that raised the event.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    
    public class CPasswordRequestEventArgs: EventArgs
    {
        public CPasswordRequestEventArgs()
        {
        }

        public String password { get; set; }
    }
}
