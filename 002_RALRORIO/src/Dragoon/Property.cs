using System;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// Property that raises an event when its value changes.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    internal class Property<T>
    {
        private T value;

        public event EventHandler ValueChanged;

        public Property(T value)
        {
            Value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (!value.Equals(this.value))
                {
                    this.value = value;
                    if (ValueChanged != null)
                    {
                        ValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
