/*
 * Covers three utilities. ObjectPool lends IPoolObject instances and takes them back through their
 * Disposing event. Flow steps of a wizard build their pages only when read and choose their
 * neighbours through conditions. XmlElement readers return empty text or zero for missing or
 * invalid values.
 */
using System;
using System.Xml;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    public class PoolFlowXmlTests
    {
        /// <summary>
        /// Dispose raises the event the pool listens to on every call, including repeated ones.
        /// </summary>
        private class Pooled : IPoolObject
        {
            public event PoolObjectDelegate Disposing;
            public void Dispose() { Disposing?.Invoke(this); }
        }

        [Fact]
        public void PoolLendsObjectsAndTakesThemBackOnDispose()
        {
            int made = 0;
            // The factory counts how many objects are created, and the second argument caps how
            // many returned objects the pool keeps.
            var pool = new ObjectPool<Pooled>(() => { made++; return new Pooled(); }, 1);

            var first = pool.GetObject();
            var second = pool.GetObject();
            Assert.Equal(2, made);
            Assert.NotSame(first, second);

            // A second dispose of the same object must not make the pool create anything extra,
            // and made stays 2.
            first.Dispose();
            first.Dispose();
            Assert.Same(first, pool.GetObject());
            Assert.Same(second, GetAfterDispose(pool, second));
            Assert.Equal(2, made);

            // Only MaxObjects wait in the pool: the oldest is dropped.
            var third = pool.GetObject();
            var fourth = pool.GetObject();
            third.Dispose();
            fourth.Dispose();
            Assert.Same(fourth, pool.GetObject());
            Assert.NotSame(third, pool.GetObject());
        }

        private static Pooled GetAfterDispose(ObjectPool<Pooled> pool, Pooled obj)
        {
            obj.Dispose();
            return pool.GetObject();
        }

        [Fact]
        public void PoolIgnoresObjectsItDidNotLendOrAfterClear()
        {
            int made = 0;
            var pool = new ObjectPool<Pooled>(() => { made++; return new Pooled(); }, 5);
            // Disposing an object the pool never lent has no effect on it.
            new Pooled().Dispose();
            var lent = pool.GetObject();
            // After Clear, an object lent earlier is not taken back, so the next get creates a
            // second object.
            pool.Clear();
            lent.Dispose();

            pool.GetObject();
            Assert.Equal(2, made);

            var external = new Pooled();
            // Add puts an outside object straight into the pool.
            pool.Add(external);
            Assert.Same(external, pool.GetObject());
        }

        private class Page : IDisposable
        {
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        [Fact]
        public void WizardFlowBuildsPagesOnceAndFollowsItsConditions()
        {
            int built = 0;
            bool skipOptional = false;
            // last gets a ready page, and the other two steps get factories that count how many
            // pages they build.
            var last = new Flow<Page>(new Page());
            var optional = new Flow<Page>(() => { built++; return new Page(); });
            // The arguments are a factory, a previous step and a next condition, which is
            // evaluated on every read of Next.
            var first = new Flow<Page>(() => { built++; return new Page(); }, null, () => skipOptional ? last : optional);
            optional.SetPrevNext(first, last);
            last.PreviousCondition = () => skipOptional ? first : optional;

            Assert.Equal(0, built);
            Assert.Same(optional, first.Next);
            // Only a page whose Value is read gets built. first's own factory never runs, so built
            // reaches exactly 1.
            Assert.Same(optional.Value, first.Next.Value);
            Assert.Equal(1, built);
            Assert.Same(optional, last.Previous);
            Assert.Null(first.Previous);

            skipOptional = true;
            Assert.Same(last, first.Next);
            Assert.Same(first, last.Previous);
            Assert.Null(last.Next);

            // A fixed step replaces the condition.
            first.Next = optional;
            Assert.Same(optional, first.Next);

            var page = new Page();
            // Setting Value in the initializer means the factory is never called, so built stays
            // 1.
            var given = new Flow<Page>(() => { built++; return new Page(); }) { Value = page };
            Assert.Same(page, given.Value);
            Assert.Equal(1, built);
        }

        [Theory]
        [InlineData("<r><v>42</v></r>", "42", 42)]
        [InlineData("<r><v>4x</v></r>", "4x", 0)]
        [InlineData("<r><w>42</w></r>", "", 0)]
        public void XmlValuesAreReadWithEmptyAndZeroForMissingOrBadOnes(string xml, string text, int number)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement v = doc.DocumentElement["v"];
            Assert.Equal(text, v.GetInnerText());
            Assert.Equal(number, v.GetInnerTextInt());
        }
    }
}
