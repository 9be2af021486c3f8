namespace KKCore.Model
{
    /// <summary>
    /// The events every application knows. Null stands for no event.
    /// </summary>
    public enum BaseEvent
    {
        Null,
        Succeeded,
        Back,
        OpenSettings,
        OpenPlus,
        OpenShopping
    }
}
