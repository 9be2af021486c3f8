namespace AbLanguage.ViewModels
{
    /// <summary>
    /// The language part of a program's stored settings (XML-serialized with them).
    /// </summary>
    public class LanguageViewModel
    {
    }
}
