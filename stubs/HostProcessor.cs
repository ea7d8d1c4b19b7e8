// Stand-in for the host x86 processor. These machines may be Arm, so the x86 code of Module1's
// helpers runs on one 32-bit x86 engine of Unicorn 2 (Debian's libunicorn2) instead.
using System;
using System.Runtime.InteropServices;

namespace RemoteASMNative
{
    /// <summary>
    /// One Unicorn engine in 32-bit x86 mode with a code page and a data page, used under a lock.
    /// </summary>
    internal static unsafe class HostProcessor
    {
        /// <summary>
        /// The data page, where the code finds its memory operands.
        /// </summary>
        internal const uint DataAddress = 0x2000;

        private const uint CodeAddress = 0x1000;
        private const int UcErrException = 21;

        /// <summary>
        /// Unicorn's register ids from x86.h: EAX, ECX, EDX, EBX, EFLAGS, FPSW, MXCSR, the order Run
        /// takes the registers in.
        /// </summary>
        private static readonly int[] RegisterIds = { 19, 22, 24, 21, 25, 31, 249 };

        private static readonly object Lock = new object();
        private static IntPtr engine;

        /// <summary>
        /// Opens the engine on first use, so that a process that runs no x86 code loads no Unicorn.
        /// </summary>
        private static void Open()
        {
            ushort controlWord = 0x037F; // as after FNINIT
            Check(uc_open(4, 4, out engine)); // UC_ARCH_X86, UC_MODE_32
            Check(uc_reg_write(engine, 246, &controlWord)); // UC_X86_REG_FPCW
            Check(uc_mem_map(engine, CodeAddress, 0x1000, 7)); // UC_PROT_ALL
            Check(uc_mem_map(engine, DataAddress, 0x1000, 7));
        }

        /// <summary>
        /// Writes the registers and the data page, runs code, and reads both back. A divide fault
        /// stops the run and reaches the caller as DivideByZeroException.
        /// </summary>
        internal static void Run(byte[] code, uint[] registers, byte[] data)
        {
            lock (Lock)
            {
                if (engine == IntPtr.Zero)
                {
                    Open();
                }
                fixed (byte* codeBytes = code, dataBytes = data)
                fixed (uint* values = registers)
                {
                    for (int i = 0; i < RegisterIds.Length; i++)
                    {
                        Check(uc_reg_write(engine, RegisterIds[i], values + i));
                    }
                    Check(uc_mem_write(engine, DataAddress, dataBytes, (nuint)data.Length));
                    Check(uc_mem_write(engine, CodeAddress, codeBytes, (nuint)code.Length));
                    int error = uc_emu_start(engine, CodeAddress, CodeAddress + (ulong)code.Length, 0, 0);
                    // The helpers' code runs with every floating-point exception masked, so the
                    // only exception it can raise is the divide fault.
                    if (error == UcErrException)
                    {
                        throw new DivideByZeroException();
                    }
                    Check(error);
                    for (int i = 0; i < RegisterIds.Length; i++)
                    {
                        Check(uc_reg_read(engine, RegisterIds[i], values + i));
                    }
                    Check(uc_mem_read(engine, DataAddress, dataBytes, (nuint)data.Length));
                }
            }
        }

        /// <summary>
        /// Releases the engine; a second call, or one before any run, does nothing.
        /// </summary>
        internal static void Close()
        {
            lock (Lock)
            {
                if (engine != IntPtr.Zero)
                {
                    uc_close(engine);
                    engine = IntPtr.Zero;
                }
            }
        }

        private static void Check(int error)
        {
            if (error != 0)
            {
                throw new InvalidOperationException("unicorn error " + error);
            }
        }

        [DllImport("libunicorn.so.2")]
        private static extern int uc_open(int arch, int mode, out IntPtr uc);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_close(IntPtr uc);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_mem_map(IntPtr uc, ulong address, nuint size, uint perms);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_mem_write(IntPtr uc, ulong address, void* bytes, nuint size);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_mem_read(IntPtr uc, ulong address, void* bytes, nuint size);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_reg_write(IntPtr uc, int regid, void* value);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_reg_read(IntPtr uc, int regid, void* value);

        [DllImport("libunicorn.so.2")]
        private static extern int uc_emu_start(IntPtr uc, ulong begin, ulong until, ulong timeout, nuint count);
    }
}
