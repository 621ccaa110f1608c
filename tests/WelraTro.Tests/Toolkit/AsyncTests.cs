/*
 * Covers Async.Call, which hands a function's result to a success callback or its exception to an
 * error callback and then calls a final callback, and the bounded SynchronizedQueue, which throws
 * instead of queuing past its capacity.
 */
using System;
using System.Threading;
using WelraTro.Toolkit.Threading;
using Xunit;

namespace WelraTro.Tests.Toolkit
{
    public class AsyncTests
    {
        [Fact]
        public void CallHandsResultToOnSuccessOrErrorToOnError()
        {
            // Each call signals from its final callback, so two signals mean both calls are done,
            // in either order.
            var done = new CountdownEvent(2);
            int result = 0;
            Exception error = null;
            Async.Call(() => 7, r => result = r, null, () => done.Signal());
            Async.Call(() => throw new InvalidOperationException(), () => { }, e => error = e, () => done.Signal());
            Assert.True(done.Wait(5000));
            Assert.Equal(7, result);
            Assert.IsType<InvalidOperationException>(error);
        }

        [Fact]
        public void AFullBoundedQueueRefusesAnItemWithoutQueuingIt()
        {
            using var queue = new WelraTro.Toolkit.SynchronizedQueue<string>(1);
            queue.Enqueue("a");

            Assert.Throws<SemaphoreFullException>(() => queue.Enqueue("b"));
            // The refused item was not queued, so Count stays 1.
            Assert.Equal(1, queue.Count);
            Assert.Equal("a", queue.Dequeue());
        }
    }
}
