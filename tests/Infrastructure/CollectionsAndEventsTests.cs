using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class CollectionsAndEventsTests
    {
        [Fact]
        public void TreeNodeParentsAndFlatList()
        {
            var root = new TreeNode<string>("Motor");
            var start = root.AddChild("Start");
            var slow = start.AddChild("Slow");
            root.AddChild("Stop");

            Assert.Equal(new[] { "Motor", "Start" }, slow.Parents.Select(n => n.Item));
            Assert.Equal(new[] { "Motor", "Start", "Slow" }, slow.ParentsAndItself.Select(n => n.Item));
            Assert.Empty(root.Parents);
            Assert.Equal(new[] { "Motor", "Start", "Slow", "Stop" }, root.ToFlatList().Select(n => n.Item));
        }

        [Fact]
        public void TokenLocationBoundsAreInclusive()
        {
            var location = new TokenLocation(new TokenPoint(2, 5), new TokenPoint(3, 2));
            Assert.True(location.IsInside(2, 5));
            Assert.True(location.IsInside(3, 2));
            Assert.True(location.IsInside(2, 90));
            Assert.False(location.IsInside(2, 4));
            Assert.False(location.IsInside(3, 3));
            Assert.False(location.IsInside(1, 9));
        }

        [Fact]
        public void IsNullOrEmptyForArraysAndDictionaries()
        {
            Assert.True(Is.NullOrEmpty((string[])null));
            Assert.True(Is.NullOrEmpty(new string[0]));
            Assert.False(Is.NullOrEmpty(new[] { "a" }));
            Assert.True(Is.NullOrEmpty(new Dictionary<string, int>()));
            Assert.False(Is.NullOrEmpty(new Dictionary<string, int> { { "a", 1 } }));
        }

        [Fact]
        public void ReadOnlyListWrapperFollowsTheList()
        {
            var list = new List<int> { 1 };
            var wrapper = new ReadOnlyListWrapper<int>(list);
            list.Add(2);
            Assert.Equal(2, wrapper.Count);
            Assert.Equal(new[] { 1, 2 }, wrapper);
        }

        [Fact]
        public void RaiseIsNullSafeAndMarshalsToTheInvokersThread()
        {
            EventHandler none = null;
            none.Raise(this, EventArgs.Empty);
            EventHandler<GenericEventArgs<int>> typed = null;
            typed.Raise(this, new GenericEventArgs<int>(1));
            none.Raise((ISynchronizeInvoke)null, this, EventArgs.Empty);

            int value = 0;
            typed += (s, e) => value = e.Value;
            typed.Raise(this, new GenericEventArgs<int>(7));
            Assert.Equal(7, value);

            using (var control = new Control())
            {
                control.CreateControl();
                var uiThread = Thread.CurrentThread.ManagedThreadId;
                int raisedOn = -1, invokedOn = -1;
                EventHandler handler = (s, e) => raisedOn = Thread.CurrentThread.ManagedThreadId;
                var worker = new Thread(() =>
                {
                    handler.Raise(control, this, EventArgs.Empty);
                    control.InvokeIfRequired(() => invokedOn = Thread.CurrentThread.ManagedThreadId);
                });
                worker.Start();
                while (worker.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Equal(uiThread, raisedOn);
                Assert.Equal(uiThread, invokedOn);
            }
        }

        [Fact]
        public void GetProductReadsTheAttribute()
        {
            Assert.Equal("lanviTor.Infrastructure", typeof(Logger).Assembly.GetProduct());
        }
    }
}
