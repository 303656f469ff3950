using System.Runtime.CompilerServices;

// the tests run single device functions, as the device manager does
[assembly: InternalsVisibleTo("View4.Tests")]
