/*
 * Declares an empty model with only a public parameterless constructor.
 */
namespace GARTEBEX.Imaging.Model
{
    public class OperationsModel
    {
        public OperationsModel()
        {
        }
    }
}
