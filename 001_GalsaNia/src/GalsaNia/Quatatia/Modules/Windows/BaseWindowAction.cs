/*
 * Lets a window hold a typed action object. SetWindowAction stores it and then calls
 * WindowActionInit; the base-typed overload casts, which throws InvalidCastException for a
 * mismatched action type.
 */
namespace GalsaNia.Quatatia.Modules.Windows
{
    public class BaseWindow<WindowActionType> : BaseWindow, IWindowActionProvider<BaseWindowAction>
        where WindowActionType : BaseWindowAction
    {
        protected WindowActionType _windowAction;

        public void SetWindowAction(WindowActionType action)
        {
            _windowAction = action;
            WindowActionInit();
        }

        public void SetWindowAction(BaseWindowAction action)
        {
            _windowAction = (WindowActionType)action;
            WindowActionInit();
        }
    }

    public abstract class BaseWindowAction
    {
    }
}
