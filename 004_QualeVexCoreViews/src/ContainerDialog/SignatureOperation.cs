namespace QualeVex.Core.Views.ContainerDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    /// <summary>
    /// Covers both containers and whole folders, each to be signed or validated.
    /// </summary>
    public enum SignatureOperation
    {
        CreateContainer,
        ValidateContainer,
        SignFolder,
        ValidateFolder,
    }

}
