/*
 * Tests the observable collections in Utilities through the events their listeners see, not only
 * through their final contents. BindingCollection raises CollectionChanged and then its own Added
 * or Removed event per item. It also supports predicate Clear and UpdateData, and it refills
 * through Add when XmlSerializer reads it back. SortableObservableCollection sorts by moves, and
 * WrapObservableCollection mirrors a source collection through wrap and unwrap functions. FlatTree
 * keeps IFlatTreeItem entries in depth-first order, follows property changes of its items, and
 * refuses invalid ids or parents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    // The collections the domain model binds to, and the notifications its listeners rely on.
    public class CollectionTests
    {
        /// <summary>
        /// Each setter stores the value before raising PropertyChanged, and FlatTree reorders or
        /// refuses when these events fire; the XmlAttribute marks make serialization write the
        /// values as attributes.
        /// </summary>
        public class Item : IFlatTreeItem
        {
            /// <summary>
            /// Parent defaults to an empty string, which the tests use for top-level items.
            /// </summary>
            private string parent = "";
            private int ordinal;
            private string id;

            [XmlAttribute]
            public string ID { get { return id; } set { id = value; Changed("ID"); } }
            [XmlAttribute]
            public string Parent { get { return parent; } set { parent = value; Changed("Parent"); } }
            [XmlAttribute]
            public int Ordinal { get { return ordinal; } set { ordinal = value; Changed("Ordinal"); } }

            public event PropertyChangedEventHandler PropertyChanged;
            private void Changed(string p) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p)); }
            public override string ToString() { return ID; }
        }

        public class Holder
        {
            /// <summary>
            /// Subscribing in the constructor means every Add is recorded in Added, including the
            /// ones XmlSerializer makes while deserializing.
            /// </summary>
            public Holder()
            {
                Items = new BindingCollection<Item>();
                Items.Added += (BindingCollectionBase sender, ref object obj) => Added.Add(((Item)obj).ID);
            }

            [XmlArray("items")]
            [XmlArrayItem("item", typeof(Item))]
            public BindingCollection<Item> Items { get; set; }

            /// <summary>
            /// XmlIgnore keeps the log out of the XML, so a deserialized Holder's log holds only
            /// what the deserializer itself added.
            /// </summary>
            [XmlIgnore]
            public List<string> Added = new List<string>();
        }

        private static Item I(string id, string parent = "", int ordinal = 0)
        {
            return new Item { ID = id, Parent = parent, Ordinal = ordinal };
        }

        /// <summary>
        /// Records both event streams of one collection in the order they fire, so tests can assert
        /// that CollectionChanged comes before Added or Removed for each item, and that the sender
        /// is the collection itself.
        /// </summary>
        private static List<string> Log(BindingCollection<Item> items)
        {
            var log = new List<string>();
            items.CollectionChanged += (s, e) =>
            {
                Assert.Same(items, s);
                foreach (Item i in e.GetAdded<Item>()) log.Add("changed+" + i.ID + "@" + e.NewStartingIndex);
                foreach (Item i in e.GetRemoved<Item>()) log.Add("changed-" + i.ID + "@" + e.OldStartingIndex);
            };
            items.Added += (BindingCollectionBase sender, ref object obj) => log.Add("added " + ((Item)obj).ID);
            items.Removed += (BindingCollectionBase sender, ref object obj) => log.Add("removed " + ((Item)obj).ID);
            return log;
        }

        [Fact]
        public void BindingCollectionAnnouncesAddsAndRemoves()
        {
            var items = new BindingCollection<Item>();
            var log = Log(items);
            Item a = I("a"), b = I("b"), c = I("c");

            items.Add(a);
            ((IList)items).Add(b);
            items.Add(c);
            Assert.True(items.Remove(b));
            Assert.False(items.Remove(b));
            Assert.False(items.Remove(I("x")));

            Assert.Equal(new[] { a, c }, items);
            Assert.Equal(2, items.Count);
            Assert.Same(c, items[1]);
            // The object overload of IndexOf returns -1 for an object of another type, here a
            // string, instead of throwing.
            Assert.Equal(1, items.IndexOf((object)c));
            Assert.Equal(-1, items.IndexOf((object)"c"));
            // Adds report a NewStartingIndex of -1 rather than the position, while removing b
            // reports its old index 1. The second Remove of b and the removal of an item never
            // added return false and raise nothing, and the IList.Add path raises the same pair as
            // the generic Add.
            Assert.Equal(new[]
            {
                "changed+a@-1", "added a", "changed+b@-1", "added b", "changed+c@-1", "added c",
                "changed-b@1", "removed b",
            }, log);
        }

        [Fact]
        public void BindingCollectionClearRemovesEachItemWithItsNotifications()
        {
            var items = new BindingCollection<Item> { I("a"), I("web1"), I("b"), I("web2") };
            var log = Log(items);

            // Predicate Clear removes matching items from the end backwards, so web2 at index 3
            // goes before web1 at index 1, whose index is still valid when it is removed.
            items.Clear(i => i.ID.StartsWith("web"));
            Assert.Equal(new[] { "a", "b" }, items.Select(i => i.ID));
            Assert.Equal(new[] { "changed-web2@3", "removed web2", "changed-web1@1", "removed web1" }, log);

            log.Clear();
            // Plain Clear also removes one item at a time, starting from the last, with full
            // notifications for each rather than a single reset.
            items.Clear();
            Assert.Empty(items);
            Assert.Equal(new[] { "changed-b@1", "removed b", "changed-a@0", "removed a" }, log);
        }

        [Fact]
        public void BindingCollectionUpdateDataUpdatesMatchesAndAddsTheRest()
        {
            Item a = I("a", ordinal: 1);
            var items = new BindingCollection<Item> { a };
            var log = Log(items);

            // UpdateData uses the first delegate to find a match and the second to copy onto it: a
            // keeps its instance and takes ordinal 5 with no notification, while n has no match
            // and is added with the usual pair.
            items.UpdateData(new[] { I("a", ordinal: 5), I("n", ordinal: 7) }, (x, y) => x.ID == y.ID, (x, y) => x.Ordinal = y.Ordinal);

            Assert.Same(a, items[0]);
            Assert.Equal(new[] { 5, 7 }, items.Select(i => i.Ordinal));
            Assert.Equal(new[] { "changed+n@-1", "added n" }, log);
        }

        [Fact]
        public void BindingCollectionSurvivesXmlSerializationAndRefillsThroughAdd()
        {
            var holder = new Holder();
            holder.Items.Add(I("a", "p", 2));
            holder.Items.Add(I("b"));
            var serializer = new XmlSerializer(typeof(Holder));
            var writer = new StringWriter();
            serializer.Serialize(writer, holder);

            // Deserializing goes through Holder's constructor and Add, so copy.Added lists a and
            // b, and the attributes Parent and Ordinal survive.
            var copy = (Holder)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal(new[] { "a", "b" }, copy.Items.Select(i => i.ID));
            Assert.Equal("p", copy.Items[0].Parent);
            Assert.Equal(2, copy.Items[0].Ordinal);
            Assert.Equal(new[] { "a", "b" }, copy.Added);
        }

        [Fact]
        public void SortableCollectionSortsInPlaceByMoves()
        {
            // Two items share the key a; the expected order, a1 before a2, keeps their original
            // relative order.
            Item c = I("c"), a1 = I("a", ordinal: 1), b = I("b"), a2 = I("a", ordinal: 2);
            var items = new SortableObservableCollection<Item> { c, a1, b, a2 };
            var actions = new List<NotifyCollectionChangedAction>();
            items.CollectionChanged += (s, e) => actions.Add(e.Action);

            items.Sort(i => i.ID);

            Assert.Equal(new[] { a1, a2, b, c }, items);
            Assert.NotEmpty(actions);
            // Sort raises only Move notifications, never a reset, and sorting an already sorted
            // list raises none at all.
            Assert.All(actions, a => Assert.Equal(NotifyCollectionChangedAction.Move, a));

            actions.Clear();
            items.Sort(i => i.ID);
            Assert.Empty(actions);
        }

        private class Wrapper
        {
            public string Orig;
        }

        [Fact]
        public void WrappedCollectionFollowsItsSource()
        {
            var source = new ObservableCollection<string> { "a", "c" };
            // The wrap function builds a Wrapper for each source string, and the unwrap function
            // reads the string back.
            var wrapped = new WrapObservableCollection<string, Wrapper, ObservableCollection<string>>(
                source, s => new Wrapper { Orig = s }, w => w.Orig);
            var changes = new List<NotifyCollectionChangedAction>();
            ((INotifyCollectionChanged)wrapped).CollectionChanged += (s, e) => changes.Add(e.Action);

            source.Insert(1, "b");
            source.Add("d");
            source.Remove("a");

            Assert.Equal(new[] { "b", "c", "d" }, wrapped.Select(w => w.Orig));
            // An insert in the middle and an append each arrive as one Add, and the removal as one
            // Remove, with the wrapped order matching the source.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, changes.ToArray());

            var other = new ObservableCollection<string> { "x" };
            // Replacing OriginalCollection rebuilds the contents from the new source and stops
            // following the old one, so adding e to source changes nothing.
            wrapped.OriginalCollection = other;
            source.Add("e");
            Assert.Equal(new[] { "x" }, wrapped.Select(w => w.Orig));
        }

        [Fact]
        public void WrappedCollectionFollowsAMoveAndAClearOfItsSource()
        {
            var source = new ObservableCollection<string> { "a", "b", "c" };
            var wrapped = new WrapObservableCollection<string, Wrapper, ObservableCollection<string>>(
                source, s => new Wrapper { Orig = s }, w => w.Orig);

            // Moving c from index 2 to index 0 is mirrored, and so is clearing the source.
            source.Move(2, 0);
            Assert.Equal(new[] { "c", "a", "b" }, wrapped.Select(w => w.Orig));

            source.Clear();
            Assert.Empty(wrapped);
        }

        [Fact]
        public void FlatTreeKeepsItemsInDepthFirstOrder()
        {
            var tree = new FlatTree<Item>();
            var log = new List<string>();
            tree.CollectionChanged += (s, e) =>
            {
                Assert.Same(tree, s);
                foreach (Item i in e.GetAdded<Item>()) log.Add("+" + i.ID);
                foreach (Item i in e.GetRemoved<Item>()) log.Add("-" + i.ID);
            };

            // Items arrive in scrambled order: b before a, children mixed with roots, and a0 after
            // a1 despite its lower ordinal.
            Item b = I("b", "", 2), a = I("a", "", 1), a1 = I("a1", "a", 1), b1 = I("b1", "b", 1), a0 = I("a0", "a", 0);
            foreach (var i in new[] { b, a, a1, b1, a0 })
                tree.Add(i);

            // The tree orders siblings by Ordinal and places each subtree right after its parent,
            // while the change log keeps the order of the Add calls.
            Assert.Equal(new[] { "a", "a0", "a1", "b", "b1" }, tree.Select(i => i.ID));
            Assert.Equal(new[] { "+b", "+a", "+a1", "+b1", "+a0" }, log);
            // Depth counts from the root line that ToString prints as a bare +, so top-level a is
            // 1 and a1 is 2.
            Assert.Equal(2, tree.ItemDepth(a1));
            Assert.True(tree.IsItemParentOf(a1, a, true));
            Assert.False(tree.IsItemParentOf(b1, a, false));
            Assert.Equal("+\n\t+a\n\t\t+a0\n\t\t+a1\n\t+b\n\t\t+b1\n", tree.ToString());

            // Reordering or reparenting moves the item with its subtree.
            a.Ordinal = 3;
            // Setting a's ordinal to 3 puts it after b, which has ordinal 2, and a0 and a1 move
            // along with it.
            Assert.Equal(new[] { "b", "b1", "a", "a0", "a1" }, tree.Select(i => i.ID));
            b.Parent = "a1";
            Assert.Equal(new[] { "a", "a0", "a1", "b", "b1" }, tree.Select(i => i.ID));
            // Moving b under a1 makes the chain a, a1, b, b1, so b1's depth is 4.
            Assert.Equal(4, tree.ItemDepth(b1));

            // Children of a removed item move up to its parent.
            log.Clear();
            // Removing a1 reparents its child b to a, where a1 itself sat.
            Assert.True(tree.Remove(a1));
            Assert.Equal("a", b.Parent);
            Assert.Equal(new[] { "a", "a0", "b", "b1" }, tree.Select(i => i.ID));
            Assert.Equal("-a1", log[0]);

            // Once removed, a1 no longer affects the tree: giving it an unknown parent neither
            // throws nor changes the count.
            a1.Parent = "x";
            Assert.Equal(4, tree.Count);
        }

        /// <summary>
        /// Each bad item must raise exactly ArgumentException with that message and leave the tree
        /// holding only a.
        /// </summary>
        [Theory]
        [InlineData("", "", "ID can not be null or empty.")]
        [InlineData("a", "", "Item with id: \"a\" already exists in the list.")]
        [InlineData("n", "missing", "Parent with id \"missing\" does not exist.")]
        public void FlatTreeRefusesBadItems(string id, string parent, string message)
        {
            var tree = new FlatTree<Item> { I("a") };
            var e = Assert.Throws<ArgumentException>(() => tree.Add(I(id, parent)));
            Assert.Equal(message, e.Message);
            Assert.Single(tree);
        }

        [Fact]
        public void FlatTreeKeepsAnItemGivenAMissingParentOrItsOwnChild()
        {
            Item a = I("a"), a1 = I("a1", "a"), b = I("b");
            var tree = new FlatTree<Item> { a, a1, b };

            // The rejection comes from the tree's handling of the Parent change: a missing parent,
            // or a1, which is a's own child and would form a cycle, is refused and the order stays
            // as it was.
            Assert.Throws<ArgumentException>(() => a.Parent = "missing");
            Assert.Throws<ArgumentException>(() => a.Parent = "a1");
            Assert.Equal(new[] { "a", "a1", "b" }, tree.Select(i => i.ID));
        }

        [Fact]
        public void FlatTreeRefusesANewIdOfAnItem()
        {
            var a = I("a");
            var tree = new FlatTree<Item> { a };
            // Assert.Throws matches the exact type, so an ID change must raise a plain Exception,
            // not a subclass.
            Assert.Throws<Exception>(() => a.ID = "b");
        }
    }
}
