/*
 * Checks that SuspendThreads stops a running thread named by its kernel thread id, that
 * ResumeThreads restarts it, and that an id naming no thread in the same list does not block
 * either call.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using RemoteASMNative;
using Xunit;

public unsafe class ThreadHelpersTests
{
    /// <summary>
    /// gettid gives the kernel thread id, which differs from the managed thread id.
    /// </summary>
    [DllImport("libc.so.6")]
    private static extern uint gettid();

    [Fact]
    public void SuspendThreadsStopsAThreadUntilResumeThreadsAndSkipsUnknownIds()
    {
        long count = 0;
        uint id = 0;
        bool stop = false;
        var worker = new Thread(() =>
        {
            Volatile.Write(ref id, gettid());
            while (!Volatile.Read(ref stop))
            {
                Interlocked.Increment(ref count);
            }
        });
        worker.Start();
        // Waits until the worker has published its id and its counter is clearly running.
        SpinWait.SpinUntil(() => Volatile.Read(ref id) != 0 && Interlocked.Read(ref count) > 1_000_000);
        uint* ids = stackalloc uint[] { id, uint.MaxValue }; // the second names no thread

        // A collection could not finish while the worker is stopped, so none may start meanwhile.
        Assert.True(GC.TryStartNoGCRegion(16 << 20));
        ThreadHelpers.SuspendThreads(ids, 2);
        long before = Interlocked.Read(ref count);
        Thread.Sleep(100);
        long after = Interlocked.Read(ref count);
        ThreadHelpers.ResumeThreads(ids, 2);
        GC.EndNoGCRegion();
        // An unchanged counter across the 100 ms sleep shows the worker was stopped.
        Assert.Equal(before, after);

        Thread.Sleep(100);
        // A rising counter after resuming shows the worker runs again.
        Assert.True(Interlocked.Read(ref count) > after);
        Volatile.Write(ref stop, true);
        worker.Join();
    }
}
