// Stand-in for the DevExpress MVVM library: the ViewModelSource markup extension.
using System;
using System.Windows.Markup;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// <c>{dxmvvm:ViewModelSource vm:MainViewModel}</c> or
    /// <c>{dxmvvm:ViewModelSource Type={x:Type vm:MainViewModel}}</c>: a new view model of the type,
    /// made by ViewModelSource.Create.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class ViewModelSourceExtension : MarkupExtension
    {
        public ViewModelSourceExtension()
        {
        }

        public ViewModelSourceExtension(Type type)
        {
            Type = type;
        }

        [ConstructorArgument("type")]
        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Type == null ? null : ViewModelSource.Create(Type);
        }
    }
}
