namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// specifies which images are used by the property grid
    /// </summary>
    public interface IPropertyImages 
    {
        /// <summary>
        /// gets/sets the images
        /// </summary>
        ImageList Images { get; set; }        
    }
}
