using VisualHint.SmartPropertyGrid;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Draw manager of the property grid, based on the .NET look.
    /// </summary>
    internal class DsDrawManager : DotnetDrawManager
    {
        /// <summary>
        /// Currently uses the .NET look unchanged; the type exists as the place for custom drawing.
        /// </summary>
        public DsDrawManager()
        {
        }
    }
}
