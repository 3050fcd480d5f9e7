// Example: hands three samples from native memory to the shared queue and reads them back, oldest first.
using System;
using System.Runtime.InteropServices;
using MediaExchangeProxy;

static class Example
{
    static void Main()
    {
        IMediaTransferQueue queue = new MediaFactory().CreateMediaTransferQueue();
        queue.OnReceiveSample += (s, e) => Console.WriteLine("received, queue size " + queue.Size);
        for (byte n = 1; n <= 3; n++)
        {
            IntPtr native = Marshal.AllocHGlobal(4);
            Marshal.Copy(new byte[] { n, n, n, n }, 0, native, 4);
            queue.Push(native, 4);
            Marshal.FreeHGlobal(native);
        }
        while (queue.Size > 0)
        {
            IMediaBuffer buffer = queue.Pop().Buffer;
            Console.WriteLine("popped " + buffer.Size + " bytes: " + BitConverter.ToString(buffer.Buffer, 0, buffer.Size));
        }
    }
}
