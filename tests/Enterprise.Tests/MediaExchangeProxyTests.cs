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

        public MediaExchangeProxyTests()
        {
            queue.Reset();
            queue.MaxSize = 0;
            queue.MaxSize = Constants.DefaultQueueSize;
        }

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
                Marshal.FreeHGlobal(native);
            }
        }

        [Fact]
        public void PushedSamplesArePoppedOldestFirstWithTheirBytes()
        {
            int received = 0;
            EventHandler onReceive = (s, e) => received++;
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
            Assert.Same(queue.Peek(), queue.Peek());

            IMediaBuffer first = queue.Pop().Buffer;
            Assert.Equal(new byte[] { 1, 2, 3 }, new ArraySegment<byte>(first.Buffer, 0, first.Size));
            IMediaBuffer second = queue.Pop().Buffer;
            Assert.Equal(new byte[] { 4, 5 }, new ArraySegment<byte>(second.Buffer, 0, second.Size));
            Assert.Equal(0, queue.Size);
            Assert.Throws<NullReferenceException>(() => queue.Pop());
        }

        [Fact]
        public void PushFailsWhileThePoolIsFullAndWorksAgainOnceASampleIsPopped()
        {
            queue.MaxSize = 3;
            Assert.True(PushNative(1));
            Assert.True(PushNative(2));
            Assert.True(PushNative(3));
            Assert.False(PushNative(4));
            Assert.Equal(3, queue.Size);

            Assert.Equal(1, queue.Pop().Buffer.Buffer[0]);
            Assert.True(PushNative(5));
            Assert.Equal(new byte[] { 2, 3, 5 }, new[] { queue.Pop().Buffer.Buffer[0], queue.Pop().Buffer.Buffer[0], queue.Pop().Buffer.Buffer[0] });
        }

        [Fact]
        public void ResetEmptiesTheQueue()
        {
            PushNative(1);
            PushNative(2);
            queue.Reset();
            Assert.Equal(0, queue.Size);
            Assert.Throws<NullReferenceException>(() => queue.Peek());
        }
    }
}
