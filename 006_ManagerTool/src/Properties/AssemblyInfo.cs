// The tests (tests/Enterprise.Tests) drive the dialogs through the internal classes their callers use
// (OptionDialogWrap.OptionBaseForm, MTDirectory, ...).
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("System Configuration Program")]
[assembly: AssemblyProduct("System Configuration Program")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Enterprise.Tests")]
