/*
 * Wraps a value of type T so that each assignment through Value, or through SetValue from the
 * IObservable interface, raises ValueChanged. The getter and the implicit conversion to T read the
 * same field.
 */
using System;

namespace GalsaNia.Core.DataBinding
{
    public class Observable<T> : IObservable
    {
        private T value;
        private Action ValueChangedInvoker;
        private bool isSetting = false;

        public Observable(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get
            {
                return value;
            }

            set
            {
                // This guard handles re-entrancy: if a ValueChanged handler assigns Value while
                // the change is being raised, that assignment is dropped, so notifications cannot
                // recurse. Every outer set raises the event, even when the new value equals the
                // old one.
                if (isSetting)
                {
                    return;
                }
                isSetting = true;
                this.value = value;
                if (ValueChangedInvoker != null) ValueChangedInvoker();
                isSetting = false;
            }
        }

        public static implicit operator T(Observable<T> observable)
        {
            return observable.Value;
        }

        #region IObservable Members

        public object GetValue()
        {
            return Value;
        }

        public void SetValue(object value)
        {
            Value = (T)value;
        }

        public event Action ValueChanged
        {
            add { this.ValueChangedInvoker += value; }
            remove { this.ValueChangedInvoker -= value; }
        }

        #endregion
    }
}
