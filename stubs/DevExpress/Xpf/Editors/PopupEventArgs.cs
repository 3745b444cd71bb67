// Stand-in for the DevExpress WPF controls: the arguments of PopupBaseEdit's popup events.
using System.ComponentModel;

namespace DevExpress.Xpf.Editors
{
    public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);

    public delegate void ClosingPopupEventHandler(object sender, ClosingPopupEventArgs e);

    public delegate void ClosePopupEventHandler(object sender, ClosePopupEventArgs e);

    /// <summary>
    /// PopupOpening: Cancel keeps the popup closed.
    /// </summary>
    public class OpenPopupEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// PopupClosing: raised before the popup is closed.
    /// </summary>
    public class ClosingPopupEventArgs : EventArgs
    {
    }

    /// <summary>
    /// PopupClosed: raised after the popup has closed.
    /// </summary>
    public class ClosePopupEventArgs : EventArgs
    {
    }
}
