/*
 * Shows the update log in a rich text box by loading an RTF file from a relative Resources path
 * when the control loads, and a button closes the window that hosts it.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PnToModbusConfigurationTool.Views
{
    /// <summary>
    /// UpdateContentView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateContentView : UserControl
    {
        public UpdateContentView()
        {
            InitializeComponent();
            Loaded += UpdateContentView_Loaded;
        }

        private void UpdateContentView_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in design mode, so the designer neither reads the file nor shows the message
            // box.
            if(!DesignerProperties.GetIsInDesignMode(this))
                LoadRtfFile(@"Resources\UpdateLogs.rtf");
        }

        void LoadRtfFile(string filePath)
        {

            // The path is relative, so it resolves against the process's current directory; if the
            // file is missing, a message box names the path instead.
            if (File.Exists(filePath))
            {
                // The range spans the whole document, so loading replaces any content already
                // there.
                TextRange range = new TextRange(rtbUpdateLogs.Document.ContentStart, rtbUpdateLogs.Document.ContentEnd);
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    range.Load(fs, DataFormats.Rtf);
                }
            }
            else
            {
                MessageBox.Show("文件不存在: " + filePath);
            }
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
             Window.GetWindow(this).Close();
        }
    }
}
