using System.Runtime.CompilerServices;

// the tests run the container and medium computations that the database functions use
[assembly: InternalsVisibleTo("View4.Tests")]
