/*
 * Loads a file picked through the open-file dialog, parses its text with Converter.From into
 * MainVM.PnVendorInfo and runs PatchFixedPNModule on its Input. The class neither derives from
 * ViewModelBase nor implements ISupportParentViewModel itself. GetService and the parent cast in
 * OnViewLoaded therefore depend on it being created as a DevExpress POCO proxy. OnViewLoaded has
 * to run before Import, which dereferences MainVM.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using PnToModbusConfigurationTool.Craps;

namespace PnToModbusConfigurationTool.ViewModels
{
    public class ProfinetImportViewModel
    {
        public ProfinetImportViewModel() { }

        protected IOpenFileDialogService OpenFileDialogService => this.GetService<IOpenFileDialogService>();
        protected IMessageBoxService MessageBoxService { get { return this.GetService<IMessageBoxService>(); } }

        public virtual string UserSelectedFile { get; set; }

        public virtual MainViewModel MainVM { get; set; }

        public void OnViewLoaded()
        {
            var parent = (this as ISupportParentViewModel).ParentViewModel;
            MainVM = parent as MainViewModel;
            MainVM.PageOneViewModel = this;
        }

        public void OpenGSDFile()
        {
            if (OpenFileDialogService.ShowDialog())
            {
                var dlg = OpenFileDialogService.File;
                // Import's result is ignored because it already reports failures itself.
                Import(dlg.GetFullName());
            }
        }

        #region local method

        internal void CleanUp()
        {
            UserSelectedFile = string.Empty;
        }

        /// <summary>
        /// Read and parse errors show a message. UserSelectedFile changes only after a successful
        /// parse.
        /// </summary>
        internal bool Import(string fullFilePath)
        {
            try
            {
                var orgData = System.IO.File.ReadAllText(fullFilePath);
                MainVM.PnVendorInfo = Converter.From(orgData);
                MainVM.PatchFixedPNModule(MainVM.PnVendorInfo.Input);
                UserSelectedFile = fullFilePath;
                return true;
            }
            catch
            {
                // Any exception, from reading, parsing or patching, ends up here.
                MessageBoxService.ShowMessage("读取文件格式错误。");
                return false;
            }
        }
        #endregion local method
    }
}
