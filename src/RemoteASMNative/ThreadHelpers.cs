/*
 * Suspends or resumes a list of threads given by id. Each id is opened with the suspend/resume
 * access right, acted on, and its handle closed before moving on to the next.
 */
namespace RemoteASMNative
{
    public class ThreadHelpers
    {
        private const uint ThreadSuspendResume = 0x0002;

        public static unsafe void ResumeThreads(uint* threadIds, uint numThreads)
        {
            for (uint t = 0; t < numThreads; ++t)
            {
                void* thread = Module1.OpenThread(ThreadSuspendResume, 0, threadIds[t]);
                // A null handle means the open failed. Such ids are skipped with no error
                // reported, and the loop continues.
                if (thread != null)
                {
                    Module1.ResumeThread(thread);
                    Module1.CloseHandle(thread);
                }
            }
        }
        
        public static unsafe void SuspendThreads(uint* threadIds, uint numThreads)
        {
            for (uint t = 0; t < numThreads; ++t)
            {
                void* thread = Module1.OpenThread(ThreadSuspendResume, 0, threadIds[t]);
                if (thread != null)
                {
                    Module1.SuspendThread(thread);
                    Module1.CloseHandle(thread);
                }
            }
        }
    }
}
