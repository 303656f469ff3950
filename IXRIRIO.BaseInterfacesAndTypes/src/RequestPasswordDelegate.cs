/*
 * Handler signature for password requests, where the handler sets the password on the passed
 * arguments.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    public delegate void RequestPasswordDelegate(object a_sender, CPasswordRequestEventArgs a_args);
}
