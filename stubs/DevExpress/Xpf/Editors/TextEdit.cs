// Stand-in for the DevExpress WPF controls: a text box that lets dropped files through to its handlers.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// TextBox's own drag and drop handling marks file drops handled and refuses them, so that
    /// DragEnter and Drop handlers attached to it never run. For file data this skips TextBox's
    /// handling (its OnDragEnter, OnDragOver, OnDrop) and offers a copy, so that those handlers
    /// run; any other data is handled as by TextBox.
    /// </summary>
    public class TextEdit : TextBox
    {
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (IsFileDrop(e))
            {
                e.Effects = DragDropEffects.Copy & e.AllowedEffects;
                return;
            }
            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (IsFileDrop(e))
            {
                e.Effects = DragDropEffects.Copy & e.AllowedEffects;
                return;
            }
            base.OnDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            if (IsFileDrop(e))
            {
                return;
            }
            base.OnDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (IsFileDrop(e))
            {
                return;
            }
            base.OnDrop(e);
        }

        private static bool IsFileDrop(DragEventArgs e)
        {
            return e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop);
        }
    }
}
