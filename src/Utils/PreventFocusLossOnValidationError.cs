using System.Windows;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Utils
{
    /// <summary>
    /// Attached property that pulls focus back to a TextBox when one of its bindings reports a
    /// validation error. Validation.Error is raised only for bindings with NotifyOnValidationError
    /// set.
    /// </summary>
    public static class PreventFocusLossOnValidationError
    {
        public static readonly System.Windows.DependencyProperty EnabledProperty = System.Windows.DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(PreventFocusLossOnValidationError), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(OnEnabledChanged)));
        public static bool GetEnabled(System.Windows.DependencyObject obj) => (bool)obj.GetValue(EnabledProperty);
        public static void SetEnabled(System.Windows.DependencyObject obj, bool value) => obj.SetValue(EnabledProperty, value);

        private static void OnEnabledChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = obj as TextBox;
            if (textBox != null)
            {
                // Removing with a new delegate works because delegates to the same static method
                // compare equal.
                if ((bool)e.NewValue)
                    textBox.AddHandler(System.Windows.Controls.Validation.ErrorEvent, new System.Windows.RoutedEventHandler(OnValidationError));
                else
                    textBox.RemoveHandler(System.Windows.Controls.Validation.ErrorEvent, new System.Windows.RoutedEventHandler(OnValidationError));
            }
        }

        private static void OnValidationError(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The event is raised both when an error is added and when one is removed, so focus is
            // taken only while an error remains.
            if (textBox != null && System.Windows.Controls.Validation.GetHasError(textBox))
                textBox.Focus();
        }
    }  
}
