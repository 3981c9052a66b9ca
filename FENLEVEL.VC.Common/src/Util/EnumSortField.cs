/*
 * Sort options that name Description, SortOrder or Value as the key.
 */
namespace FENLEVEL.VC.Common.Util
{
    public enum EnumSortField
    {
        Description,
        SortOrder,
        Value
    }
}
