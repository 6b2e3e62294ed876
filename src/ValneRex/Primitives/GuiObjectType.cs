namespace ValneRex.Primitives
{
    /// <summary>
    /// The kind of a <see cref="GuiObject"/>, set by the subclass.
    /// </summary>
    public enum GuiObjectType
    {
        Window,
        Button,
        Label,
        TextField,
        CheckBox,
        SelectionList,
        ScrollView
    }
}
