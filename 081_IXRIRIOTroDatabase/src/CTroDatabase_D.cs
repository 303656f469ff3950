namespace IXRIRIO.TroDatabase
{
}
