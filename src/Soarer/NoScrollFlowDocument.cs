/*
 * A FlowDocument whose empty OnMouseWheel override skips the base wheel handling, so the document
 * never scrolls itself. The two constructors just pass through to the base ones.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Soarer
{
    /// <summary>
    /// スクロールしない FlowDocument
    /// </summary>
    public class NoScrollFlowDocument : FlowDocument
    {
        public NoScrollFlowDocument()
        {
        }

        public NoScrollFlowDocument(Block block)
            : base(block)
        {
            
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            // TimelineTreeViewにスクロールを任せるため、FlowDocumentではスクロールしないように
        }
    }
}
