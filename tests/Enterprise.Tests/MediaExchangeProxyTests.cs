/*
 * Tests that raw bytes pushed from unmanaged memory into the shared transfer queue come back out
 * in order, with the right events, overflow handling and reset. The constructor resets the queue
 * and its capacity before each test. PushNative copies a sample into a native block, pushes the
 * pointer and length, and frees the block once Push returns. Each test then pops the samples and
 * reads their bytes back from the managed buffers. Event handlers are always removed in finally
 * blocks, because the queue and its subscribers outlive every test.
 */
using System;
using System.Runtime.InteropServices;
using MediaExchangeProxy;
using Xunit;

namespace Enterprise.Tests
{
    // MediaFactory hands every caller the same queue, so each test starts it over with a fresh pool.
    public class MediaExchangeProxyTests
    {
        private readonly IMediaTransferQueue queue = new MediaFactory().CreateMediaTransferQueue();

        /// <summary>
        /// xUnit builds a new class instance for every test, so this runs before each test. MaxSize
        /// is set to 0 and then to the default, so the capacities set by the overflow and reset
        /// tests do not carry over.
        /// </summary>
        public MediaExchangeProxyTests()
        {
            queue.Reset();
            queue.MaxSize = 0;
            queue.MaxSize = Constants.DefaultQueueSize;
        }

        /// <summary>
        /// Returns what Push returns. The byte count comes from the array, so PushNative() with no
        /// arguments pushes a zero-length block.
        /// </summary>
        private bool PushNative(params byte[] sample)
        {
            IntPtr native = Marshal.AllocHGlobal(sample.Length);
            try
            {
                Marshal.Copy(sample, 0, native, sample.Length);
                return queue.Push(native, sample.Length);
            }
            finally
            {
                // Runs even if Push throws. The native block never outlives the call.
                Marshal.FreeHGlobal(native);
            }
        }

        [Fact]
        public void PushedSamplesArePoppedOldestFirstWithTheirBytes()
        {
            int received = 0;
            EventHandler onReceive = (s, e) => received++;
            // The handler counts one raise per successful push. It is attached only around the two
            // pushes.
            queue.OnReceiveSample += onReceive;
            try
            {
                Assert.True(PushNative(1, 2, 3));
                Assert.True(PushNative(4, 5));
            }
            finally
            {
                queue.OnReceiveSample -= onReceive;
            }
            Assert.Equal(2, received);
            Assert.Equal(2, queue.Size);
            // Peek returns the same head object twice, so peeking does not remove anything.
            Assert.Same(queue.Peek(), queue.Peek());

            IMediaBuffer first = queue.Pop().Buffer;
            // The managed buffer can be longer than the sample, so only its first Size bytes are
            // compared.
            Assert.Equal(new byte[] { 1, 2, 3 }, new ArraySegment<byte>(first.Buffer, 0, first.Size));
            IMediaBuffer second = queue.Pop().Buffer;
            Assert.Equal(new byte[] { 4, 5 }, new ArraySegment<byte>(second.Buffer, 0, second.Size));
            Assert.Equal(0, queue.Size);
            // Once both samples are popped, popping the empty queue throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => queue.Pop());
        }

        [Fact]
        public void PushOnAFullQueueDropsTheOldestSampleAndRaisesOverflow()
        {
            int overflows = 0;
            EventHandler onOverflow = (s, e) => overflows++;
            // Trace with capacity 3: pushes 1, 2 and 3 fill the queue. Push 4 drops 1, raises
            // OnOverflow once, and still returns true.
            queue.MaxSize = 3;
            queue.OnOverflow += onOverflow;
            try
            {
                Assert.True(PushNative(1));
                Assert.True(PushNative(2));
                Assert.True(PushNative(3));
                Assert.True(PushNative(4));
            }
            finally
            {
                queue.OnOverflow -= onOverflow;
            }
            Assert.Equal(1, overflows);
            Assert.Equal(3, queue.Size);
            // Array initializer elements are evaluated left to right, so the three Pops come out
            // oldest first: 2, 3, 4.
            Assert.Equal(new byte[] { 2, 3, 4 }, new[] { queue.Pop().Buffer.Buffer[0], queue.Pop().Buffer.Buffer[0], queue.Pop().Buffer.Buffer[0] });
        }

        [Fact]
        public void ResetEmptiesTheQueueAndFreesItsSegments()
        {
            // Two pushes fill a queue of two.
            queue.MaxSize = 2;
            PushNative(1);
            PushNative(2);
            queue.Reset();
            Assert.Equal(0, queue.Size);
            // After Reset, Peek on the empty queue throws as Pop does.
            Assert.Throws<NullReferenceException>(() => queue.Peek());
            Assert.True(PushNative(3));
            Assert.True(PushNative(4));
            // The first pop after Reset is 3, so neither 1 nor 2 survived the Reset.
            Assert.Equal(3, queue.Pop().Buffer.Buffer[0]);
        }
    }
}
