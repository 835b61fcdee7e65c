namespace torneTec.ConfigurationDesk.PropertyConfiguration.Model
{
    /// <summary>
    /// Marks the dialog handler that a <see cref="Controls.PropertyButtonCtrl"/> keeps as its
    /// Visualizer; the dialog it stands for is shown when the user clicks the button.
    /// </summary>
    public interface IPropertyValueDialogConstructor
    {
    }
}
