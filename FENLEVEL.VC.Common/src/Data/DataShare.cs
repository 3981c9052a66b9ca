namespace FENLEVEL.VC.Common.Data
{
}
