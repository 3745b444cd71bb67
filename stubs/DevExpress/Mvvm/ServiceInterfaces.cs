// Stand-in for the DevExpress MVVM library: the service interfaces that view models ask for, and their helpers.
using System;
using System.IO;

namespace DevExpress.Mvvm
{
    public enum MessageButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum MessageIcon
    {
        None,
        Error,
        Question,
        Warning,
        Information
    }

    public enum MessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public interface IMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
    }

    public static class MessageBoxServiceExtensions
    {
        /// <summary>
        /// Shows the text with an OK button, no caption and no icon.
        /// </summary>
        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText)
        {
            return ShowMessage(service, messageBoxText, string.Empty, MessageButton.OK, MessageIcon.None);
        }

        public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            return service.Show(messageBoxText, caption, button, icon, MessageResult.None);
        }
    }

    /// <summary>
    /// A file chosen in a file dialog.
    /// </summary>
    public interface IFileInfo
    {
        string Name { get; }

        string DirectoryName { get; }
    }

    public static class FileInfoExtensions
    {
        /// <summary>
        /// The file's full path: DirectoryName and Name combined.
        /// </summary>
        public static string GetFullName(this IFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException(nameof(fileInfo));
            }
            return Path.Combine(fileInfo.DirectoryName ?? string.Empty, fileInfo.Name ?? string.Empty);
        }
    }

    /// <summary>
    /// IFileInfo for a path, as the file dialog services give it.
    /// </summary>
    public class FileInfoWrapper : IFileInfo
    {
        public FileInfoWrapper(string fullName)
        {
            if (fullName == null)
            {
                throw new ArgumentNullException(nameof(fullName));
            }
            Name = Path.GetFileName(fullName);
            DirectoryName = Path.GetDirectoryName(fullName);
        }

        public string Name { get; }

        public string DirectoryName { get; }
    }

    public interface IOpenFileDialogService
    {
        /// <summary>
        /// Shows the dialog; true when the user chose a file, which File then gives.
        /// </summary>
        bool ShowDialog();

        IFileInfo File { get; }
    }

    public interface ISaveFileDialogService
    {
        string DefaultFileName { get; set; }

        /// <summary>
        /// Shows the dialog; true when the user chose a file, which File then gives.
        /// </summary>
        bool ShowDialog();

        IFileInfo File { get; }
    }

    public interface IDispatcherService
    {
        /// <summary>
        /// Runs the action on the view's UI thread and returns when it has run.
        /// </summary>
        void Invoke(Action action);
    }
}
