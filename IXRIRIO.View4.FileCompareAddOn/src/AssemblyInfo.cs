using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("View4.Tests")]
