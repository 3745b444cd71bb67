// Stand-in for the DevExpress MVVM library: the attributes that mark view models, commands and layout editors.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    /// <summary>
    /// Marks a method that the ViewModelSource subclass exposes as a command (public void methods
    /// with at most one parameter are commands anyway); [Command(false)] keeps one from being one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute()
            : this(true)
        {
        }

        public CommandAttribute(bool isCommand)
        {
            IsCommand = isCommand;
        }

        public bool IsCommand { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class POCOViewModelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ServicePropertyAttribute : Attribute
    {
        public ServiceSearchMode SearchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class LayoutControlEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; }
    }
}
