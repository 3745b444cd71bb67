using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// The log lines of the connection page. Send may be called from any thread; the line is
    /// added on the UI dispatcher given at construction.
    /// </summary>
    public class TerminalData : ObservableCollection<string>
    {
        private readonly Dispatcher _dispatcher;

        public TerminalData(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// A true endOfStep closes a step with an empty line after the text.
        /// </summary>
        public void Send(string text, bool endOfStep)
        {
            _dispatcher.BeginInvoke(() =>
            {
                Add(text);
                if (endOfStep)
                {
                    Add(string.Empty);
                }
            });
        }
    }
}
