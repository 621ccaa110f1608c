// Assembly identity the add-in reads (settings key) and test access to its internal designer state.
[assembly: System.Runtime.InteropServices.Guid("053aad4b-e994-4543-827c-1ac38f29b40e")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("WelraTro.Tests")]
