// Stand-in for the DevExpress MVVM library: the service interfaces that view models ask for, and their helpers.
using System.IO;

namespace DevExpress.Mvvm
{
    // The values are those of WPF's MessageBoxButton, MessageBoxImage and MessageBoxResult.
    public enum MessageButton
    {
        OK = 0,
        YesNo = 4
    }

    public enum MessageIcon
    {
        None = 0,
        Question = 32
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Yes = 6,
        No = 7
    }

    public interface IMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
    }

    public static class MessageBoxServiceExtensions
    {
        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText)
        {
            return ShowMessage(service, messageBoxText, string.Empty, MessageButton.OK, MessageIcon.None);
        }

        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon)
        {
            return service.Show(messageBoxText, caption, button, icon, MessageResult.None);
        }
    }

    public interface IFileInfo
    {
        string Name { get; }

        string DirectoryName { get; }
    }

    public static class FileInfoExtensions
    {
        public static string GetFullName(this IFileInfo fileInfo)
        {
            return Path.Combine(fileInfo.DirectoryName ?? string.Empty, fileInfo.Name ?? string.Empty);
        }
    }

    public class FileInfoWrapper : IFileInfo
    {
        public FileInfoWrapper(string fullName)
        {
            Name = Path.GetFileName(fullName);
            DirectoryName = Path.GetDirectoryName(fullName);
        }

        public string Name { get; }

        public string DirectoryName { get; }
    }

    public interface IOpenFileDialogService
    {
        // True when the user chose a file, which File then gives.
        bool ShowDialog();

        IFileInfo File { get; }
    }

    public interface ISaveFileDialogService
    {
        string DefaultFileName { get; set; }

        bool ShowDialog();

        IFileInfo File { get; }
    }

    public interface IDispatcherService
    {
        // Runs the action on the view's UI thread and returns when it has run.
        void Invoke(Action action);
    }
}
