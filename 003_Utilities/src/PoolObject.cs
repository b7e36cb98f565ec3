/*
 * Disposable pool object that raises Disposing with itself as sender, plus a parameterless factory
 * delegate.
 */
using System;

namespace Utilities
{
    public interface IPoolObject : IDisposable
    {
        event PoolObjectDelegate Disposing;
    }

    public delegate void PoolObjectDelegate(IPoolObject sender);

    public delegate T PoolObjectConstructor<T>();
}
