namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    /// <summary>
    /// Lets code close a view through this contract without referencing the window type.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
