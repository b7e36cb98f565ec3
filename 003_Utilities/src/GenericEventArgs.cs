/*
 * EventArgs carrying one value of any type in Object.
 */
using System;

namespace Utilities
{
    public class GenericEventArgs<T> : EventArgs
    {
        public T Object;
        public GenericEventArgs(T obj)
        {
            this.Object = obj;
        }
    }
}
