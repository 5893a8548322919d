// Stand-in for the IO groups of the editor's diagram controls (Dravevio.NextGenAP.Controls.IoGroups and .IOGroups).
namespace Dravevio.NextGenAP.Controls.IoGroups
{
    public class BaseIoGroup
    {
        public string IoGroupName { get; set; }
    }
}

namespace Dravevio.NextGenAP.Controls.IOGroups
{
    /// <summary>
    /// The group of a hidden input that holds the block's previous value.
    /// </summary>
    public class HistoryIoGroup : IoGroups.BaseIoGroup
    {
    }
}
