namespace IXRIRIO.GARNOTEC
{
    public partial class CButton
    {
    }
}
