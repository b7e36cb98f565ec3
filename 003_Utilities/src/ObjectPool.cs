/*
 * Keeps a bounded pool of reusable objects. GetObject hands out a pooled object, or builds one
 * with the constructor delegate. It hooks the object's Disposing event and tracks the object
 * through a weak reference. When Disposing fires, AddObject returns the object to the pool only if
 * it is still tracked. It then trims the oldest pooled entry once MaxObjects is exceeded. All
 * access to the two lists happens under a single lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class ObjectPool<T> where T : class, IPoolObject
    {
        protected object thisLock = new object();
        protected LinkedList<T> pool = new LinkedList<T>();
        /// <summary>
        /// Weak references let handed-out objects that are dropped without raising Disposing still
        /// be collected; AddObject prunes the dead entries.
        /// </summary>
        protected List<WeakReference> borrowed = new List<WeakReference>();
        public int MaxObjects { get; set; }
        public PoolObjectConstructor<T> ObjectConstructor { get; set; }

        public ObjectPool(PoolObjectConstructor<T> objectConstructor, int maxObjects)
        {
            ObjectConstructor = objectConstructor;
            MaxObjects = maxObjects;
        }

        ~ObjectPool()
        {
        }

        void ObjectPool_Disposing(IPoolObject sender)
        {
            AddObject((T)sender);
        }

        void AddObject(T sender)
        {
            // GetObject subscribes again on each hand-out, so unhooking here keeps one handler per
            // loan.
            sender.Disposing -= ObjectPool_Disposing;
            lock (thisLock)
            {
                T target = null;

                // Loops over a copy, because entries are removed from the list during the loop.
                foreach (var i in borrowed.ToList())
                {
                    target = (T)i.Target;
                    if (target == null)
                    {
                        borrowed.Remove(i);
                        continue;
                    }
                    else if (target == sender)
                        {
                            borrowed.Remove(i);
                            break;
                        }
                    target = null;
                }
                // Target is non-null only if sender was found among the borrowed objects, so
                // untracked objects are never pooled.
                if (target == null)
                    return;
                 
                pool.AddLast(sender);

                // For example, with MaxObjects 2 and two pooled objects, a third return makes
                // Count 3, and the first entry is removed; only one entry is dropped per call.
                if (pool.Count > MaxObjects)
                {
                    var oldest = pool.FirstOrDefault();
                    if (oldest != null)
                    {
                        oldest.Disposing -= ObjectPool_Disposing;
                        pool.Remove(oldest);
                    }
                }
            }
        }

        public T GetObject()
        {
            lock (thisLock)
            {
                var obj = pool.FirstOrDefault();
                if (obj != null)
                {
                    pool.Remove(obj);
                    obj.Disposing += ObjectPool_Disposing;
                    GC.ReRegisterForFinalize(obj);
                    borrowed.Add(new WeakReference(obj));
                    return obj;
                }
                else
                {
                    obj = ObjectConstructor();
                    obj.Disposing += ObjectPool_Disposing;
                    borrowed.Add(new WeakReference(obj));
                }
                return obj;
            }
        }
        /// <summary>
        /// Adds an external object to the pool
        /// </summary>
        public void Add(T obj)
        {
            lock (thisLock)
            {
                // No handler is attached and no limit is checked here, so the pool can grow past
                // MaxObjects.
                pool.AddLast(obj);
            }
        }

        public virtual void Clear()
        {
            lock (thisLock)
            {
                foreach (var i in pool)
                {
                    i.Disposing -= ObjectPool_Disposing;
                }
                // Unhooking borrowed objects means a later Disposing on them no longer reaches
                // AddObject.
                foreach (var i in borrowed)
                {
                    var target = i.Target as T;
                    if (target != null)
                        target.Disposing -= ObjectPool_Disposing;
                }
                pool.Clear();
                borrowed.Clear();
            }
        }
    }
}
