[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Comtest.Tests")]
