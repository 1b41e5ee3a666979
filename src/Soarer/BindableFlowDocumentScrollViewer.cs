/*
 * Lets a FlowDocumentScrollViewer take its document through a bindable Source property. Each
 * change of Source runs OnUpdate, which passes the new value to UpdateDocument. Before the new
 * document is assigned to Document, UpdateDocument copies the viewer's context menu onto it and
 * re-applies any FontFamily or FontSize bindings found on the viewer. The mouse wheel override
 * does nothing, so the viewer itself never scrolls on the wheel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Soarer
{
    public class BindableFlowDocumentScrollViewer : FlowDocumentScrollViewer
    {
        // ドキュメントの依存関係プロパティ
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(FlowDocument), typeof(BindableFlowDocumentScrollViewer), new PropertyMetadata(null, OnUpdate));

        /// <summary>
        /// コンテンツ
        /// </summary>
        public FlowDocument Source
        {
            get { return (FlowDocument)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// 更新された時に呼ばれるメソッド
        /// </summary>
        /// <param name="sender">この要素</param>
        /// <param name="e">イベントの引数</param>
        private static void OnUpdate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((BindableFlowDocumentScrollViewer)sender).UpdateDocument(sender as FlowDocumentScrollViewer, e.NewValue as FlowDocument);
        }

        /// <summary>
        /// Docは保持しつつ、新しいDocuementに差し替えます
        /// </summary>
        /// <param name="sender">この要素</param>
        /// <param name="document">新しいFlowDocument</param>
        public void UpdateDocument(FlowDocumentScrollViewer sender, FlowDocument document)
        {
            // A null Source clears the document.
            if (document == null)
            {
                this.Document = null;
                return;
            }

            // document.ContextMenuがnullになっていて、もともと設定されていたContextMenuが無効になってしまうため、上書きする
            document.ContextMenu = sender.ContextMenu;

            // Only a binding is carried over, by re-applying its ParentBinding to the document. A
            // font set directly on the viewer without a binding is not copied.
            BindingExpression bind = sender.GetBindingExpression(Control.FontFamilyProperty);
            if (bind != null)
                document.SetBinding(FlowDocument.FontFamilyProperty, bind.ParentBinding);

            bind = sender.GetBindingExpression(Control.FontSizeProperty);
            if (bind != null)
                document.SetBinding(FlowDocument.FontSizeProperty, bind.ParentBinding);

            // Document is assigned last, so the document already has its context menu and font
            // bindings when the viewer shows it.
            this.Document = document;
        }

        /// <summary>
        /// The base call is left out, so the base wheel handling, which would scroll this viewer,
        /// never runs.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            // TimelineTreeViewにスクロールを任せる
        }
    }
}
