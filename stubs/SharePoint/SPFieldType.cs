// Stand-in for SharePoint's Microsoft.SharePoint.SPFieldType: the host can't be had here.
namespace Microsoft.SharePoint
{
    /// <summary>
    /// Types of list fields.
    /// </summary>
    public enum SPFieldType
    {
        Integer,
        Text,
        Note,
        Counter,
        Choice,
        Number,
        Currency
    }
}
