using System.Linq;
using System.Reflection;
using GalsaNia.Core.DataBinding;
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// Ties a UI object to the view model it sits under, and calls view model functions by name:
    /// the call bubbles up from the nearest view model to the first one that has the function.
    /// </summary>
    public class Binder : MonoBehaviour
    {
        private void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// The nearest view model on this object or above it; null if there is none.
        /// </summary>
        public IViewModel GetViewModel()
        {
            return GetComponentInParent<IViewModel>();
        }

        /// <summary>
        /// Calls the first instance method named functionName, taking as many arguments as given,
        /// on the view models from this object upward; with none, a warning is logged.
        /// </summary>
        public void Invoke(string functionName, object[] args)
        {
            foreach (IViewModel viewModel in GetComponentsInParent<IViewModel>(true))
            {
                MethodInfo method = viewModel.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(each => each.Name == functionName && each.GetParameters().Length == args.Length);
                if (method != null)
                {
                    method.Invoke(viewModel, args);
                    return;
                }
            }
            Debug.LogWarning("[Binder] No view model above " + name + " has a function " + functionName);
        }
    }
}
