using System.Runtime.CompilerServices;

// The tests send requests to the command tree (Model.Command.Execute) and read the ApiResponse.
[assembly: InternalsVisibleTo("Tests")]
