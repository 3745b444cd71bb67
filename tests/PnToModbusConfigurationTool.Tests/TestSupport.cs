using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PnToModbusConfigurationTool.Tests
{
    /// <summary>
    /// Each test runs in a new temporary working directory (autosave.json, ConnMRU.list and
    /// ProgramOption.db live there) with a new ServiceLocatorProvider, as App sets it.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        private readonly string _previousDirectory = Directory.GetCurrentDirectory();
        protected readonly string WorkDirectory = Directory.CreateTempSubdirectory("p2m").FullName;

        protected TestBase()
        {
            // View models of earlier tests must not answer this test's messages.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.SetCurrentDirectory(WorkDirectory);
            ServiceLocator.SetLocatorProvider(() => new ServiceLocatorProvider());
        }

        public virtual void Dispose()
        {
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(WorkDirectory, true);
        }

        /// <summary>
        /// MainViewModel as MainView makes it, with the services MainView registers on it.
        /// </summary>
        protected static MainViewModel CreateMainViewModel(FakeMessageBoxService messageBox, ISaveFileDialogService saveFileDialog = null)
        {
            var mainVM = ViewModelSource.Create<MainViewModel>();
            var services = ((ISupportServices)mainVM).ServiceContainer;
            services.RegisterService(messageBox);
            if (saveFileDialog != null)
            {
                services.RegisterService(saveFileDialog);
            }
            return mainVM;
        }

        /// <summary>
        /// A page view model made by ViewModelSource, given MainViewModel as parent and loaded.
        /// </summary>
        protected static T CreatePage<T>(MainViewModel mainVM) where T : class
        {
            var page = ViewModelSource.Create<T>();
            page.SetParentViewModel(mainVM);
            Execute(page, "OnViewLoaded");
            return page;
        }

        /// <summary>
        /// Runs a view model command the way a binding does.
        /// </summary>
        protected static void Execute(object viewModel, string method, object parameter = null)
        {
            var command = (System.Windows.Input.ICommand)viewModel.GetType().GetProperty(method + "Command").GetValue(viewModel);
            Assert.True(command.CanExecute(parameter), method + " cannot execute");
            command.Execute(parameter);
        }

        protected static bool CanExecute(object viewModel, string method, object parameter = null)
        {
            var command = (System.Windows.Input.ICommand)viewModel.GetType().GetProperty(method + "Command").GetValue(viewModel);
            return command.CanExecute(parameter);
        }

        protected static void WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(20);
            }
        }
    }

    public class FakeMessageBoxService : IMessageBoxService
    {
        public List<string> Messages { get; } = new List<string>();
        public MessageResult Answer { get; set; } = MessageResult.Yes;

        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            Messages.Add(messageBoxText);
            return button == MessageButton.YesNo ? Answer : MessageResult.OK;
        }
    }

    public class FakeSaveFileDialogService : ISaveFileDialogService
    {
        public string DefaultFileName { get; set; }
        public IFileInfo File { get; set; }

        public bool ShowDialog()
        {
            return File != null;
        }
    }
}
