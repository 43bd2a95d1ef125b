/// <summary>
/// Holds compile-time string constants for the assembly's name, product, description, title suffix
/// and base resource name.
/// </summary>
internal class AssemblyRef
{
    public const string BaseResourceName = "Infragistics.Controls.Schedules.strings";
    internal const string AssemblyName = "LordeDex.Controls.Schedules.XamGantt.v16.1";
    internal const string AssemblyProduct = "Infragistics Ultimate";
    internal const string AssemblyDescriptionBase = "Gantt Component for WPF";
    internal const string ProductTitleSuffix = "";
}
