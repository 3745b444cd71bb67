/*
 * Accepts a file dropped onto its text editor and passes the first path to the Import method of
 * the ProfinetImportViewModel in its DataContext.
 */
using PnToModbusConfigurationTool.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{    
    public partial class ProfinetImportView : UserControl
    {
        public ProfinetImportView()
        {
            InitializeComponent();          
        }

        private void TextEdit_DragEnter(object sender, DragEventArgs e)
        {
            // Shows the copy cursor only for file drops; any other dragged data shows the no-drop
            // cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }            
        }

        private void TextEdit_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            { 
                // When several files are dropped, only the first is imported. The DataContext must
                // be a ProfinetImportViewModel, or the as-cast yields null and the call throws.
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0)
                {
                    (this.DataContext as ProfinetImportViewModel).Import(files[0]);                    
                }
            }
        }
    }
}
