// Stand-in for the DevExpress WPF controls: the arguments of BarButtonItem.ItemClick.
namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
    }
}
