// Stand-in for the DevExpress WPF controls: compatibility switches, kept as plain settings.
namespace DevExpress.Xpf.Core
{
    public static class CompatibilitySettings
    {
        public static bool UseLightweightThemes { get; set; }
    }
}
