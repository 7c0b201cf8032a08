namespace TownOfImpostors.Writers
{
    /// <summary>
    /// Button category, which decides who sees a button in PrinterPropertyWriter.ButtonEnabled.
    /// The seven case values are distinct; the other names are aliases of them.
    /// </summary>
    public enum CodeInitializer
    {
        NoWrite,
        BlockPrint,
        Writer,
        AttributeOne,
        AttributeTwo,
        AttributeThree,
        AttributeFour,

        Secondary = Writer,
        DELIMITER_KW = Writer,
        Tertiary = AttributeOne,
        DOCTOR = AttributeOne,
        Menu = AttributeTwo,
        ParametersMenu = AttributeThree,
        Trickster = AttributeFour,
    }
}
