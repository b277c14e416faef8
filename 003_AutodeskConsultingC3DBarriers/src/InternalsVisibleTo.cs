using System.Runtime.CompilerServices;

// The tests run ProcessBarriers, which the dialog calls, directly.
[assembly: InternalsVisibleTo("Program.Tests")]
