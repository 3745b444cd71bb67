// Stand-in for the DevExpress MVVM library: the attributes that mark view models, commands and layout editors.
namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class POCOViewModelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ServicePropertyAttribute : Attribute
    {
        public ServiceSearchMode SearchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LayoutControlEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; }
    }
}
