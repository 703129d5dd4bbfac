using System.Windows.Forms;
using System.Windows.Forms.Layout;
using LayoutRules;

namespace Containers
{
    /// <summary>A panel whose tiles the flow layout places in centred rows, kept inside its parent.</summary>
    internal class ScrollContainer : Panel
    {
        private readonly FlowLayoutEngine layoutEngine = new FlowLayoutEngine();

        public override LayoutEngine LayoutEngine
        {
            get { return layoutEngine; }
        }
    }
}
