/*
 * Attached property that, once set true on a TextBox, listens for the WPF Validation.Error routed
 * event. While the box still has errors, the handler moves focus back into it. Setting the
 * property false removes the handler, and setting it on anything other than a TextBox does
 * nothing. WPF raises that event only for bindings with NotifyOnValidationError set.
 */
using System.Windows;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Utils
{
    public static class PreventFocusLossOnValidationError
    {
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(PreventFocusLossOnValidationError), new PropertyMetadata(false, OnEnabledChanged));
        public static bool GetEnabled(DependencyObject obj) => (bool)obj.GetValue(EnabledProperty);
        public static void SetEnabled(DependencyObject obj, bool value) => obj.SetValue(EnabledProperty, value);

        private static void OnEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = obj as TextBox;
            if (textBox != null)
            {
                // A fresh delegate works for RemoveHandler because delegates to the same static
                // method compare equal.
                if ((bool)e.NewValue)
                    textBox.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationError));
                else
                    textBox.RemoveHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationError));
            }
        }

        private static void OnValidationError(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && Validation.GetHasError(textBox))
                textBox.Focus();
        }
    }  
}
