namespace AbCommons.Converter
{
    /// <summary>
    /// A converter parameter that selects the normal (Visible) or the inverted (Hidden) mapping.
    /// </summary>
    public enum Option
    {
        Visible,
        Hidden
    }
}
