using System.Windows.Forms;

namespace MessagePanels
{
    /// <summary>The channels' sign-in panels, one under the other.</summary>
    internal class NoticePanel : FlowLayoutPanel
    {
        internal NoticePanel()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }

        internal void AddItem(Control item)
        {
            Controls.Add(item);
        }
    }
}
