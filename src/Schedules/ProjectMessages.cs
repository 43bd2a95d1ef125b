// The project's message texts, named by the PM alias in ProjectUtilities.cs. Nothing in src/ reads a member of
// it: every message is looked up by its key through Project.GetString (see strings.resx).
namespace Infragistics.Controls.Schedules
{
	internal static class ProjectMessages
	{
	}
}
