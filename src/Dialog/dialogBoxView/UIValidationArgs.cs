namespace PnToModbusConfigurationTool.Dialog.dialogBoxView
{
    /// <summary>
    /// Parameter of RecombineViewModel.ValidateRegisterLength.
    /// </summary>
    public class UIValidationArgs
    {
    }
}
