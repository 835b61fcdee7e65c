namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// defines which aspects of a property item have changed
    /// </summary>
    [System.FlagsAttribute]
    public enum PropertyItemChangeStates
    {
        /// <summary>
        /// Values are bit flags, so one notification can combine changes, e.g. Value | Range = 17.
        /// </summary>
        None = 0,
        NoChanges = None,
        Value = 1,
        Visible = 2,
        ReadOnly = 4,
        Enable = 8,
        Range = 16,
        DisplayValues = 32,
        DisplayName = 64
    }
}
