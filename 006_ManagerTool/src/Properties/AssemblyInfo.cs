// The tests (tests/Enterprise.Tests) drive the dialogs through the internal classes their callers use
// (OptionDialogWrap.OptionBaseForm, MTDirectory, ...).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Enterprise.Tests")]
