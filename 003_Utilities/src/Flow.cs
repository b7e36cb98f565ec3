/*
 * Represents a node linked to a previous and a next node. Its value is either given directly or
 * built on first read by a construct delegate. Links are stored as FlowCondition delegates that
 * run on every access to Next or Previous, so a link can depend on current state; assigning a
 * plain node wraps it in a constant delegate. The finalizer disposes a disposable value.
 */
using System;

namespace Utilities
{
    public class Flow<T>
    {

        public delegate T ConstructDelegate();
        public delegate Flow<T> FlowCondition();

        private T _value;
        public T Value
        {
            // When the field is null and a construct delegate exists, the result is built and
            // cached. A null result makes it run again on the next read. For a value-type T the
            // field is never null, so construct is never used.
            get
            {
                if (_value != null)
                    return _value;
                if (construct != null)
                {
                    _value = construct();
                    return _value;
                }
                return default(T);
            }
            set
            {
                _value = value;
            }
        }



        private object tag;
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public Flow<T> Next
        {
            get
            {
                return NextCondition != null ? NextCondition() : null;
            }
            set
            {
                // Replaces any earlier condition with one that always returns this node.
                NextCondition = () => value;
            }
        }
        public Flow<T> Previous
        {
            get
            {
                return PreviousCondition != null ? PreviousCondition() : null;
            }
            set
            {
                PreviousCondition = () => value;
            }
        }

        public FlowCondition NextCondition { get; set; }
        public FlowCondition PreviousCondition { get; set; }

        public Flow(ConstructDelegate constructDelegate)
        {
            Initialize(default(T), constructDelegate, null, null);
        }
        public Flow(T value)
        {
            Initialize(value, null, null, null);
        }


        public Flow(ConstructDelegate constructDelegate, Flow<T> previous, Flow<T> next)
        {
            // Fixed nodes are captured in lambdas, so one storage form serves both kinds of link.
            Initialize(default(T), constructDelegate, () => previous, () => next);
        }
        public Flow(T value, Flow<T> previous, Flow<T> next)
        {
            Initialize(value, null, () => previous, () => next);
        }

        public Flow(ConstructDelegate constructDelegate, FlowCondition canGoPrevious, FlowCondition canGoNext)
        {
            Initialize(default(T), constructDelegate, canGoPrevious, canGoNext);
        }
        public Flow(T value, FlowCondition canGoPrevious, FlowCondition canGoNext)
        {
            Initialize(value, null, canGoPrevious, canGoNext);
        }



        private ConstructDelegate construct;
        public static FlowCondition NullCond;
        /// <summary>
        /// Passing default(T) for a reference type leaves the field null, so the first read calls
        /// constructdelegate.
        /// </summary>
        public void Initialize(T value, ConstructDelegate constructdelegate, FlowCondition canGoPrevious, FlowCondition canGoNext)
        {
            this.Value = value;
            this.construct = constructdelegate;
            this.NextCondition = canGoNext;
            this.PreviousCondition = canGoPrevious;
        }

        public void SetPrevNext(Flow<T> previous, Flow<T> next)
        {
            this.Previous = previous;
            this.Next = next;
        }

        public void SetPrevNext(FlowCondition canGoPrevious, FlowCondition canGoNext)
        {
            this.NextCondition = canGoNext;
            this.PreviousCondition = canGoPrevious;
        }

        ~Flow()
        {
            // Reads the field, not Value, so an unread lazy value is not built just to be
            // disposed.
            if (_value is IDisposable)
                ((IDisposable)_value).Dispose();
        }
    }
}
