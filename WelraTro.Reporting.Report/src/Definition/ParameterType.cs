/*
 * Enumerates parameter kinds: layout items such as separators and headings, and input controls
 * such as lists, trees, edits, pickers and check boxes. Values are implicit and start at zero.
 */
namespace WelraTro.Reporting.Report.Definition
{
    public enum ParameterType
    {
        Separator,
        Heading,
        Label,
        List,
        Combo,
        DropDown,
        MultiList,
        Tree,
        MultiTree,
        Edit,
        PasswordEdit,
        LookupEdit,
        Slider,
        UpDown,
        DatePicker,
        PeriodSelection,
        CheckBox,
        DateRange,
        Radio,
        Properties,
        FileName,
        FolderName,
        URL,
        ConnectionString,
        Company,
        Decorative,
    }
}
