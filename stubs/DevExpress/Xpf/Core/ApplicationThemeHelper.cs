// Stand-in for the DevExpress WPF controls: the application theme name, kept as a plain setting.
namespace DevExpress.Xpf.Core
{
    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }
}
