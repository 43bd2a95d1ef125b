/*
 * Checks the string lookup. Assemblies registered by name are searched newest first, before the
 * library's own strings, and a key that one of them lacks falls through to the next. Each test
 * builds throw-away resource assemblies on disk and removes their registrations in a finally
 * block, so later tests see only the library's strings. CustomResourcesVersion is expected to move
 * when a registration is added or removed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using Xunit;

namespace XamGantt.Tests
{
	// P12 Strings
	public class StringsTests
	{
		// Saves an assembly holding the resources "<name>.resources" with the given key/value pairs and loads it.
		private static Assembly CreateResourceAssembly(string name, params string[] keysAndValues)
		{
			// A fresh folder and a GUID in the assembly name let the same resource name be built
			// again without clashing with an assembly already saved or loaded.
			string dir = Path.Combine(Path.GetTempPath(), "XamGanttTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);

			var assemblyName = new AssemblyName(name + "Strings" + Guid.NewGuid().ToString("N"));
			var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, dir);
			var module = builder.DefineDynamicModule(assemblyName.Name, assemblyName.Name + ".dll");
			// The resource set is named after the registration name, because the tests register
			// each assembly under that same name.
			IResourceWriter writer = module.DefineResource(name + ".resources", "", ResourceAttributes.Public);

			// Arguments come as key, value pairs, so an odd count would read past the end of the
			// array.
			for (int i = 0; i < keysAndValues.Length; i += 2)
				writer.AddResource(keysAndValues[i], keysAndValues[i + 1]);

			builder.Save(assemblyName.Name + ".dll");
			return Assembly.LoadFrom(Path.Combine(dir, assemblyName.Name + ".dll"));
		}

		[Fact]
		public void RegisteredResourcesAnswerBeforeTheLibrarysOwn()
		{
			string own = SR.GetString("ProjectDuration_Parse_Days"), hours = SR.GetString("ProjectDuration_Parse_Hours");
			Assert.False(string.IsNullOrEmpty(own));

			int version = SR.CustomResourcesVersion;
			// Overrides one library key and adds one new format string; every other key must still
			// come from the library.
			SR.AddResource("H10.First", CreateResourceAssembly("H10.First", "ProjectDuration_Parse_Days", "tg", "H10_Late", "{0} days late"));

			try
			{
				Assert.NotEqual(version, SR.CustomResourcesVersion);
				Assert.Equal("tg", SR.GetString("ProjectDuration_Parse_Days"));
				// The extra argument fills the placeholder: "{0} days late" with 3 gives "3 days
				// late".
				Assert.Equal("3 days late", SR.GetString("H10_Late", 3));
				Assert.Equal(hours, SR.GetString("ProjectDuration_Parse_Hours"));

				// a registered assembly without those resources is passed over
				SR.AddResource("H10.Missing", typeof(StringsTests).Assembly);
				Assert.Equal("tg", SR.GetString("ProjectDuration_Parse_Days"));
			}
			finally
			{
				SR.RemoveResource("H10.First");
				SR.RemoveResource("H10.Missing");
			}

			// After removal both lookups revert: the override gives way to the library's text, and
			// the added key is unknown again, which reads as null.
			Assert.Equal(own, SR.GetString("ProjectDuration_Parse_Days"));
			Assert.Null(SR.GetString("H10_Late"));
		}

		[Fact]
		public void NewestRegistrationWinsAndRemovingRestoresTheOlder()
		{
			Assembly first = CreateResourceAssembly("H10.A", "H10_Key", "a");
			SR.AddResource("H10.A", first);
			SR.AddResource("H10.B", CreateResourceAssembly("H10.B", "H10_Key", "b"));

			try
			{
				Assert.Equal("b", SR.GetString("H10_Key"));

				// registering a name again moves it to the front
				SR.AddResource("H10.A", first);
				Assert.Equal("a", SR.GetString("H10_Key"));
				SR.RemoveResource("H10.A");
				Assert.Equal("b", SR.GetString("H10_Key"));

				// removing a name that is not registered changes nothing
				int version = SR.CustomResourcesVersion;
				SR.RemoveResource("H10.A");
				Assert.Equal(version, SR.CustomResourcesVersion);
				// Removing the last registration moves the version and leaves the key unknown
				// everywhere.
				SR.RemoveResource("H10.B");
				Assert.NotEqual(version, SR.CustomResourcesVersion);
				Assert.Null(SR.GetString("H10_Key"));
			}
			finally
			{
				SR.RemoveResource("H10.A");
				SR.RemoveResource("H10.B");
			}

			// A null registration name is refused, and an empty key finds nothing.
			Assert.Throws<ArgumentNullException>(() => SR.AddResource(null, first));
			Assert.Null(SR.GetString(""));
		}

		[Fact]
		public void EachDurationUnitHasItsParseAndDisplayStrings()
		{
			foreach (ProjectDurationFormat format in Enum.GetValues(typeof(ProjectDurationFormat)))
			{
				if (format == ProjectDurationFormat.Null)
					continue;

				// Enum names are plural, so dropping the last letter gives the singular. Days
				// becomes Day, which builds keys such as ProjectDuration_Display_DayAbbreviated.
				string plural = format.ToString(), singular = plural.Substring(0, plural.Length - 1);

				// percent units are named in the singular
				if (format == ProjectDurationFormat.Percent || format == ProjectDurationFormat.ElapsedPercent)
				{
					singular = plural;
					plural += "s";
				}

				foreach (string key in new[] { "Parse_" + format, "Display_" + singular, "Display_" + plural, "Display_" + singular + "Abbreviated", "Display_" + plural + "Abbreviated" })
					Assert.False(string.IsNullOrEmpty(SR.GetString("ProjectDuration_" + key)), "ProjectDuration_" + key);
			}
		}

		[Theory]
		[InlineData("DateTimeParseToken_Today")]
		[InlineData("DateTimeParseToken_Tomorrow")]
		[InlineData("DefaultTaskBarAutomationName_Deadline")]
		[InlineData("TaskIndicator_Completed")]
		[InlineData("TaskIndicator_Deadline")]
		[InlineData("TaskIndicator_" + nameof(TaskIndicatorType.FlexibleConstraint))]
		[InlineData("TaskIndicator_" + nameof(TaskIndicatorType.InflexibleConstraint))]
		[InlineData("TaskIndicator_" + nameof(TaskIndicatorType.ConstraintViolation))]
		public void StringsTheCodeAsksForAreThere(string key)
		{
			Assert.False(string.IsNullOrEmpty(SR.GetString(key)));
		}
	}
}
