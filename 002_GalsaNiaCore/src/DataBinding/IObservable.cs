using System;

namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// A value that announces each change.
    /// </summary>
    public interface IObservable
    {
        object GetValue();

        void SetValue(object value);

        event Action ValueChanged;
    }
}
