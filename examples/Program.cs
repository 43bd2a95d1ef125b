/*
 * Builds a five-task project in code, with Design, a Build task holding Code and Test, and a
 * Release milestone, links the tasks through predecessors, and shows the project in a XamGantt
 * inside a WPF window.
 */
using System;
using System.Windows;
using Infragistics.Controls.Schedules;

namespace GanttExample
{
	// Builds a small project in code and shows it in a XamGantt.
	internal static class Program
	{
		/// <summary>
		/// WPF needs a single-threaded apartment to create its windows and run its message loop.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			var project = new Project { Start = new DateTime(2027, 1, 4, 8, 0, 0, DateTimeKind.Local).ToUniversalTime() };

			var design = new ProjectTask { TaskName = "Design", IsManual = false, Duration = TimeSpan.FromHours(16) };
			// Build gets no duration of its own; Code and Test are added under it below.
			var build = new ProjectTask { TaskName = "Build", IsManual = false };
			var code = new ProjectTask { TaskName = "Code", IsManual = false, Duration = TimeSpan.FromHours(24) };
			var test = new ProjectTask { TaskName = "Test", IsManual = false, Duration = TimeSpan.FromHours(8) };
			var release = new ProjectTask { TaskName = "Release", IsManual = false, IsMilestone = true };

			project.RootTask.Tasks.Add(design);
			project.RootTask.Tasks.Add(build);
			build.Tasks.Add(code);
			build.Tasks.Add(test);
			project.RootTask.Tasks.Add(release);

			code.Predecessors.Add(design, ProjectTaskLinkType.FinishToStart);
			test.Predecessors.Add(code);
			// Release follows Build, the parent of Code and Test, rather than a single leaf task.
			release.Predecessors.Add(build);

			var window = new Window { Title = "Gantt example", Width = 1000, Height = 500 };
			window.Content = new XamGantt { Project = project };
			// Run blocks here until the window closes.
			new Application().Run(window);
		}
	}
}
