// Stand-in for the DevExpress WPF controls: a named theme; only its name is used.
namespace DevExpress.Xpf.Core
{
    public class LightweightTheme
    {
        public static readonly LightweightTheme Office2019Colorful = new LightweightTheme("Office2019Colorful");

        private LightweightTheme(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
