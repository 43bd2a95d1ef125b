// Stand-in for the maker's core library: its internals are open to the schedules assembly in src/, which overrides and calls them.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("LordeDex.Controls.Schedules.XamGantt.v16.1")]
