// Stand-in for the DevExpress WPF controls: the texts that the startup splash window shows.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DevExpress.Mvvm
{
    public class DXSplashScreenViewModel : INotifyPropertyChanged
    {
        private string title;
        private string subtitle;
        private string copyright;
        private string status;
        private bool isIndeterminate;
        private object logo;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { Set(ref subtitle, value); }
        }

        public string Copyright
        {
            get { return copyright; }
            set { Set(ref copyright, value); }
        }

        public string Status
        {
            get { return status; }
            set { Set(ref status, value); }
        }

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set { Set(ref isIndeterminate, value); }
        }

        /// <summary>
        /// An ImageSource, shown above the title; null shows none.
        /// </summary>
        public object Logo
        {
            get { return logo; }
            set { Set(ref logo, value); }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
