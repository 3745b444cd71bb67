/*
 * Describes a tab by name and content, with a parent view model supplied through
 * ISupportParentViewModel. TabViewModel implements it with virtual properties, which DevExpress
 * POCO view model generation makes raise change notifications.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
namespace PnToModbusConfigurationTool.ViewModels.DXTabControlViewModel
{
    public interface ITabViewModel : ISupportParentViewModel
    {
        string TabName { get; set; }
        object TabContent { get; set; }
    }
    [POCOViewModel]
    public class TabViewModel : ITabViewModel
    {
        public virtual object ParentViewModel { get; set; }
        public virtual string TabName { get; set; }
        public virtual object TabContent { get; set; }

        public TabViewModel() { }
    }
}
