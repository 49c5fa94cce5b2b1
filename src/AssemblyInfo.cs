[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Server")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
