/*
 * Marker interface for view models, plus an empty abstract base that implements it.
 */
namespace GalsaNia.Core.DataBinding
{
    public interface IViewModel
    {
    }

    public abstract class ViewModel : IViewModel
    {
        protected ViewModel()
        {

        }
    }
}
