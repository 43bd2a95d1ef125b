using System.Windows;

#if MONO_TESTS
// The build for the tests under Mono, which can't read the WPF attribute below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("XamGantt.Tests")]
#else
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
