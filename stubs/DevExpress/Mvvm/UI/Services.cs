// Stand-in for the DevExpress MVVM library: the view services (message box, file dialogs, dispatcher) on WPF.
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// IMessageBoxService on System.Windows.MessageBox, owned by the element's window and shown on
    /// its UI thread.
    /// </summary>
    public class MessageBoxService : ServiceBase, IMessageBoxService
    {
        public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(() => Show(messageBoxText, caption, button, icon, defaultResult));
            }
            Window owner = GetOwnerWindow();
            MessageBoxResult result = owner != null
                ? MessageBox.Show(owner, messageBoxText, caption ?? string.Empty, ToButton(button), ToImage(icon), ToResult(defaultResult))
                : MessageBox.Show(messageBoxText, caption ?? string.Empty, ToButton(button), ToImage(icon), ToResult(defaultResult));
            return FromResult(result);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new MessageBoxService();
        }

        private static MessageBoxButton ToButton(MessageButton button)
        {
            switch (button)
            {
                case MessageButton.OKCancel:
                    return MessageBoxButton.OKCancel;
                case MessageButton.YesNo:
                    return MessageBoxButton.YesNo;
                case MessageButton.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                default:
                    return MessageBoxButton.OK;
            }
        }

        private static MessageBoxImage ToImage(MessageIcon icon)
        {
            switch (icon)
            {
                case MessageIcon.Error:
                    return MessageBoxImage.Error;
                case MessageIcon.Question:
                    return MessageBoxImage.Question;
                case MessageIcon.Warning:
                    return MessageBoxImage.Warning;
                case MessageIcon.Information:
                    return MessageBoxImage.Information;
                default:
                    return MessageBoxImage.None;
            }
        }

        private static MessageBoxResult ToResult(MessageResult result)
        {
            switch (result)
            {
                case MessageResult.OK:
                    return MessageBoxResult.OK;
                case MessageResult.Cancel:
                    return MessageBoxResult.Cancel;
                case MessageResult.Yes:
                    return MessageBoxResult.Yes;
                case MessageResult.No:
                    return MessageBoxResult.No;
                default:
                    return MessageBoxResult.None;
            }
        }

        private static MessageResult FromResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return MessageResult.OK;
                case MessageBoxResult.Cancel:
                    return MessageResult.Cancel;
                case MessageBoxResult.Yes:
                    return MessageResult.Yes;
                case MessageBoxResult.No:
                    return MessageResult.No;
                default:
                    return MessageResult.None;
            }
        }
    }

    /// <summary>
    /// IOpenFileDialogService on Microsoft.Win32.OpenFileDialog, owned by the element's window.
    /// </summary>
    public class OpenFileDialogService : ServiceBase, IOpenFileDialogService
    {
        public string Filter { get; set; }

        public string Title { get; set; }

        public IFileInfo File { get; private set; }

        public bool ShowDialog()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(ShowDialog);
            }
            var dialog = new OpenFileDialog();
            if (Filter != null)
            {
                dialog.Filter = Filter;
            }
            if (Title != null)
            {
                dialog.Title = Title;
            }
            Window owner = GetOwnerWindow();
            bool? result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
            {
                File = new FileInfoWrapper(dialog.FileName);
                return true;
            }
            return false;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new OpenFileDialogService();
        }
    }

    /// <summary>
    /// ISaveFileDialogService on Microsoft.Win32.SaveFileDialog, owned by the element's window;
    /// DefaultFileName is the name the dialog proposes.
    /// </summary>
    public class SaveFileDialogService : ServiceBase, ISaveFileDialogService
    {
        public string Filter { get; set; }

        public string DefaultExt { get; set; }

        public string DefaultFileName { get; set; }

        public string Title { get; set; }

        public IFileInfo File { get; private set; }

        public bool ShowDialog()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(ShowDialog);
            }
            var dialog = new SaveFileDialog();
            if (Filter != null)
            {
                dialog.Filter = Filter;
            }
            if (DefaultExt != null)
            {
                dialog.DefaultExt = DefaultExt;
            }
            if (DefaultFileName != null)
            {
                dialog.FileName = DefaultFileName;
            }
            if (Title != null)
            {
                dialog.Title = Title;
            }
            Window owner = GetOwnerWindow();
            bool? result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
            {
                File = new FileInfoWrapper(dialog.FileName);
                return true;
            }
            return false;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SaveFileDialogService();
        }
    }

    /// <summary>
    /// IDispatcherService: runs actions on the element's UI thread, at once when called there.
    /// </summary>
    public class DispatcherService : ServiceBase, IDispatcherService
    {
        public void Invoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            Dispatcher dispatcher = AssociatedObject?.Dispatcher ?? Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DispatcherService();
        }
    }
}
