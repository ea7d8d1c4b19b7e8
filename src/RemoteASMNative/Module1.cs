using System;
using System.Numerics;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

namespace RemoteASMNative
{
    /// <summary>
    /// The module's native side. Each *Internal helper holds the x86 code of its instruction (the
    /// mnemonics in a comment) and runs it on the host processor with the guest operands brought in
    /// and the results taken out; the thread calls are kernel32's.
    /// </summary>
    internal static unsafe class Module1
    {
        static Module1()
        {
            ModuleUninitializer._ModuleUninitializer.AddHandler((source, arguments) => HostProcessor.Close());
        }

        /// <summary>
        /// Runs code with registers (eax, ecx, edx, ebx) loaded and esi at the data page, which holds
        /// dest's bytes at [esi], source's at [esi+16] and other's at [esi+32]. eflags, sw and mxcsr go
        /// in where given and come back; returns the registers, and dest's bytes come back from [esi].
        /// </summary>
        private static uint[] Run(uint[] registers, uint* eflags, ushort* sw, uint* mxcsr, void* dest, int destSize, void* source, void* other, int size, byte[] code)
        {
            byte[] data = new byte[48];
            new Span<byte>(dest, destSize).CopyTo(data);
            new Span<byte>(source, source == null ? 0 : size).CopyTo(data.AsSpan(16));
            new Span<byte>(other, other == null ? 0 : size).CopyTo(data.AsSpan(32));
            uint[] state = [.. registers, eflags == null ? 2u : *eflags, sw == null ? 0u : *sw, mxcsr == null ? 0x1F80u : *mxcsr];
            HostProcessor.Run([0xBE, .. BitConverter.GetBytes(HostProcessor.DataAddress), .. code], state, data); // mov esi, data page
            data.AsSpan(0, destSize).CopyTo(new Span<byte>(dest, destSize));
            if (eflags != null)
            {
                *eflags = state[4];
            }
            if (sw != null)
            {
                *sw = (ushort)state[5];
            }
            if (mxcsr != null)
            {
                *mxcsr = state[6];
            }
            return state;
        }

        /// <summary>
        /// Integer shape: eax, ecx and edx in, eax and edx out, with the guest flags.
        /// </summary>
        private static (uint Eax, uint Edx) Int(uint* eflags, uint eax, uint ecx, uint edx, byte[] code)
        {
            uint[] registers = Run([eax, ecx, edx, 0], eflags, null, null, null, 0, null, null, 0, code);
            return (registers[0], registers[2]);
        }

        /// <summary>
        /// In-place shape: left in eax, right in ecx, mid in edx; eax is written back to left.
        /// </summary>
        private static void Alu<T>(uint* eflags, T* left, uint right, byte[] code, uint mid = 0) where T : unmanaged, IBinaryInteger<T>
        {
            *left = T.CreateTruncating(Int(eflags, uint.CreateTruncating(*left), right, mid, code).Eax);
        }

        /// <summary>
        /// Double-width shape: edx:eax in, and edx and eax written back to high and low.
        /// </summary>
        private static void Wide<T>(uint* eflags, uint eax, uint ecx, uint edx, T* high, T* low, byte[] code) where T : unmanaged, IBinaryInteger<T>
        {
            (uint resultEax, uint resultEdx) = Int(eflags, eax, ecx, edx, code);
            *high = T.CreateTruncating(resultEdx);
            *low = T.CreateTruncating(resultEax);
        }

        /// <summary>
        /// Memory shape for SSE: mxcsr and eflags with the data page; returns eax.
        /// </summary>
        private static uint Sse(uint* mxcsr, uint* eflags, void* dest, int destSize, void* source, void* other, int size, byte[] code)
        {
            return Run([0, 0, 0, 0], eflags, null, mxcsr, dest, destSize, source, other, size, code)[0];
        }

        /// <summary>
        /// Memory shape for x87: dest and source on the data page, with the status word.
        /// </summary>
        private static void X87(ushort* sw, void* dest, int destSize, void* source, int size, byte[] code)
        {
            Run([0, 0, 0, 0], null, sw, null, dest, destSize, source, null, size, code);
        }

        internal static void Add8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x00, 0xC8]); // add al, cl
        }

        internal static void Add16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x01, 0xC8]); // add ax, cx
        }

        internal static void Add32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x01, 0xC8]); // add eax, ecx
        }

        internal static void Adc8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x10, 0xC8]); // adc al, cl
        }

        internal static void Adc16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x11, 0xC8]); // adc ax, cx
        }

        internal static void Adc32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x11, 0xC8]); // adc eax, ecx
        }

        internal static void Sub8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x28, 0xC8]); // sub al, cl
        }

        internal static void Sub16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x29, 0xC8]); // sub ax, cx
        }

        internal static void Sub32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x29, 0xC8]); // sub eax, ecx
        }

        internal static void Sbb8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x18, 0xC8]); // sbb al, cl
        }

        internal static void Sbb16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x19, 0xC8]); // sbb ax, cx
        }

        internal static void Sbb32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x19, 0xC8]); // sbb eax, ecx
        }

        internal static void Imul8Internal(uint* eflags, byte left, byte right, ushort* ax)
        {
            *ax = (ushort)Int(eflags, left, right, 0, [0xF6, 0xE9]).Eax; // imul cl
        }

        internal static void Imul16Internal(uint* eflags, ushort left, ushort right, ushort* dx, ushort* ax)
        {
            Wide(eflags, left, right, 0, dx, ax, [0x66, 0xF7, 0xE9]); // imul cx
        }

        internal static void Imul32Internal(uint* eflags, uint left, uint right, uint* edx, uint* eax)
        {
            Wide(eflags, left, right, 0, edx, eax, [0xF7, 0xE9]); // imul ecx
        }

        internal static void Mul8Internal(uint* eflags, byte left, byte right, ushort* ax)
        {
            *ax = (ushort)Int(eflags, left, right, 0, [0xF6, 0xE1]).Eax; // mul cl
        }

        internal static void Mul16Internal(uint* eflags, ushort left, ushort right, ushort* dx, ushort* ax)
        {
            Wide(eflags, left, right, 0, dx, ax, [0x66, 0xF7, 0xE1]); // mul cx
        }

        internal static void Mul32Internal(uint* eflags, uint left, uint right, uint* edx, uint* eax)
        {
            Wide(eflags, left, right, 0, edx, eax, [0xF7, 0xE1]); // mul ecx
        }

        internal static void Idiv8Internal(ushort* ax, byte divisor)
        {
            Alu(null, ax, divisor, [0xF6, 0xF9]); // idiv cl
        }

        internal static void Idiv16Internal(ushort* dx, ushort* ax, ushort divisor)
        {
            Wide(null, *ax, divisor, *dx, dx, ax, [0x66, 0xF7, 0xF9]); // idiv cx
        }

        internal static void Idiv32Internal(uint* edx, uint* eax, uint divisor)
        {
            Wide(null, *eax, divisor, *edx, edx, eax, [0xF7, 0xF9]); // idiv ecx
        }

        internal static void Div8Internal(ushort* ax, byte divisor)
        {
            Alu(null, ax, divisor, [0xF6, 0xF1]); // div cl
        }

        internal static void Div16Internal(ushort* dx, ushort* ax, ushort divisor)
        {
            Wide(null, *ax, divisor, *dx, dx, ax, [0x66, 0xF7, 0xF1]); // div cx
        }

        internal static void Div32Internal(uint* edx, uint* eax, uint divisor)
        {
            Wide(null, *eax, divisor, *edx, edx, eax, [0xF7, 0xF1]); // div ecx
        }

        internal static void Test8Internal(uint* eflags, byte left, byte right)
        {
            Int(eflags, left, right, 0, [0x84, 0xC8]); // test al, cl
        }

        internal static void Test16Internal(uint* eflags, ushort left, ushort right)
        {
            Int(eflags, left, right, 0, [0x66, 0x85, 0xC8]); // test ax, cx
        }

        internal static void Test32Internal(uint* eflags, uint left, uint right)
        {
            Int(eflags, left, right, 0, [0x85, 0xC8]); // test eax, ecx
        }

        internal static void Or8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x08, 0xC8]); // or al, cl
        }

        internal static void Or16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x09, 0xC8]); // or ax, cx
        }

        internal static void Or32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x09, 0xC8]); // or eax, ecx
        }

        internal static void And8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x20, 0xC8]); // and al, cl
        }

        internal static void And16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x21, 0xC8]); // and ax, cx
        }

        internal static void And32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x21, 0xC8]); // and eax, ecx
        }

        internal static void Xor8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0x30, 0xC8]); // xor al, cl
        }

        internal static void Xor16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x31, 0xC8]); // xor ax, cx
        }

        internal static void Xor32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x31, 0xC8]); // xor eax, ecx
        }

        internal static void Shr8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0xD2, 0xE8]); // shr al, cl
        }

        internal static void Shr16Internal(uint* eflags, ushort* left, byte right)
        {
            Alu(eflags, left, right, [0x66, 0xD3, 0xE8]); // shr ax, cl
        }

        internal static void Shr32Internal(uint* eflags, uint* left, byte right)
        {
            Alu(eflags, left, right, [0xD3, 0xE8]); // shr eax, cl
        }

        internal static void Shrd16Internal(uint* eflags, ushort* left, ushort mid, byte right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xAD, 0xD0], mid); // shrd ax, dx, cl
        }

        internal static void Shrd32Internal(uint* eflags, uint* left, uint mid, byte right)
        {
            Alu(eflags, left, right, [0x0F, 0xAD, 0xD0], mid); // shrd eax, edx, cl
        }

        internal static void Shl8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0xD2, 0xE0]); // shl al, cl
        }

        internal static void Shl16Internal(uint* eflags, ushort* left, byte right)
        {
            Alu(eflags, left, right, [0x66, 0xD3, 0xE0]); // shl ax, cl
        }

        internal static void Shl32Internal(uint* eflags, uint* left, byte right)
        {
            Alu(eflags, left, right, [0xD3, 0xE0]); // shl eax, cl
        }

        internal static void Shld16Internal(uint* eflags, ushort* left, ushort mid, byte right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xA5, 0xD0], mid); // shld ax, dx, cl
        }

        internal static void Shld32Internal(uint* eflags, uint* left, uint mid, byte right)
        {
            Alu(eflags, left, right, [0x0F, 0xA5, 0xD0], mid); // shld eax, edx, cl
        }

        internal static void Sar8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0xD2, 0xF8]); // sar al, cl
        }

        internal static void Sar16Internal(uint* eflags, ushort* left, byte right)
        {
            Alu(eflags, left, right, [0x66, 0xD3, 0xF8]); // sar ax, cl
        }

        internal static void Sar32Internal(uint* eflags, uint* left, byte right)
        {
            Alu(eflags, left, right, [0xD3, 0xF8]); // sar eax, cl
        }

        internal static void Rol8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0xD2, 0xC0]); // rol al, cl
        }

        internal static void Rol16Internal(uint* eflags, ushort* left, byte right)
        {
            Alu(eflags, left, right, [0x66, 0xD3, 0xC0]); // rol ax, cl
        }

        internal static void Rol32Internal(uint* eflags, uint* left, byte right)
        {
            Alu(eflags, left, right, [0xD3, 0xC0]); // rol eax, cl
        }

        internal static void Ror8Internal(uint* eflags, byte* left, byte right)
        {
            Alu(eflags, left, right, [0xD2, 0xC8]); // ror al, cl
        }

        internal static void Ror16Internal(uint* eflags, ushort* left, byte right)
        {
            Alu(eflags, left, right, [0x66, 0xD3, 0xC8]); // ror ax, cl
        }

        internal static void Ror32Internal(uint* eflags, uint* left, byte right)
        {
            Alu(eflags, left, right, [0xD3, 0xC8]); // ror eax, cl
        }

        internal static void Bt16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xA3, 0xC8]); // bt ax, cx
        }

        internal static void Bt32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x0F, 0xA3, 0xC8]); // bt eax, ecx
        }

        internal static void Bts16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xAB, 0xC8]); // bts ax, cx
        }

        internal static void Bts32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x0F, 0xAB, 0xC8]); // bts eax, ecx
        }

        internal static void Btr16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xB3, 0xC8]); // btr ax, cx
        }

        internal static void Btr32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x0F, 0xB3, 0xC8]); // btr eax, ecx
        }

        internal static void Bsr16Internal(uint* eflags, ushort* left, ushort right)
        {
            Alu(eflags, left, right, [0x66, 0x0F, 0xBD, 0xC1]); // bsr ax, cx
        }

        internal static void Bsr32Internal(uint* eflags, uint* left, uint right)
        {
            Alu(eflags, left, right, [0x0F, 0xBD, 0xC1]); // bsr eax, ecx
        }

        internal static void Inc8Internal(uint* eflags, byte* val)
        {
            Alu(eflags, val, 0, [0xFE, 0xC0]); // inc al
        }

        internal static void Inc16Internal(uint* eflags, ushort* val)
        {
            Alu(eflags, val, 0, [0x66, 0xFF, 0xC0]); // inc ax
        }

        internal static void Inc32Internal(uint* eflags, uint* val)
        {
            Alu(eflags, val, 0, [0xFF, 0xC0]); // inc eax
        }

        internal static void Dec8Internal(uint* eflags, byte* val)
        {
            Alu(eflags, val, 0, [0xFE, 0xC8]); // dec al
        }

        internal static void Dec16Internal(uint* eflags, ushort* val)
        {
            Alu(eflags, val, 0, [0x66, 0xFF, 0xC8]); // dec ax
        }

        internal static void Dec32Internal(uint* eflags, uint* val)
        {
            Alu(eflags, val, 0, [0xFF, 0xC8]); // dec eax
        }

        internal static void Neg8Internal(uint* eflags, byte* val)
        {
            Alu(eflags, val, 0, [0xF6, 0xD8]); // neg al
        }

        internal static void Neg16Internal(uint* eflags, ushort* val)
        {
            Alu(eflags, val, 0, [0x66, 0xF7, 0xD8]); // neg ax
        }

        internal static void Neg32Internal(uint* eflags, uint* val)
        {
            Alu(eflags, val, 0, [0xF7, 0xD8]); // neg eax
        }

        internal static void Cvttss2siInternal(uint* mxcsr, uint* left, void* right)
        {
            *left = Sse(mxcsr, null, null, 0, right, null, 4, [0xF3, 0x0F, 0x2C, 0x46, 0x10]); // cvttss2si eax, [esi+16]
        }

        internal static void Cvttsd2siInternal(uint* mxcsr, uint* left, void* right)
        {
            *left = Sse(mxcsr, null, null, 0, right, null, 8, [0xF2, 0x0F, 0x2C, 0x46, 0x10]); // cvttsd2si eax, [esi+16]
        }

        internal static void ComissInternal(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            // movss xmm0, [esi+16]; comiss xmm0, [esi+32]
            Sse(mxcsr, eflags, null, 0, left, right, 4, [0xF3, 0x0F, 0x10, 0x46, 0x10, 0x0F, 0x2F, 0x46, 0x20]);
        }

        internal static void UcomissInternal(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            // movss xmm0, [esi+16]; ucomiss xmm0, [esi+32]
            Sse(mxcsr, eflags, null, 0, left, right, 4, [0xF3, 0x0F, 0x10, 0x46, 0x10, 0x0F, 0x2E, 0x46, 0x20]);
        }

        internal static void SubssInternal(uint* mxcsr, void* left, void* right)
        {
            // movss xmm0, [esi]; subss xmm0, [esi+16]; movss [esi], xmm0
            Sse(mxcsr, null, left, 4, right, null, 4, [0xF3, 0x0F, 0x10, 0x06, 0xF3, 0x0F, 0x5C, 0x46, 0x10, 0xF3, 0x0F, 0x11, 0x06]);
        }

        internal static void MulssInternal(uint* mxcsr, void* left, void* right)
        {
            // movss xmm0, [esi]; mulss xmm0, [esi+16]; movss [esi], xmm0
            Sse(mxcsr, null, left, 4, right, null, 4, [0xF3, 0x0F, 0x10, 0x06, 0xF3, 0x0F, 0x59, 0x46, 0x10, 0xF3, 0x0F, 0x11, 0x06]);
        }

        internal static void SqrtssInternal(uint* mxcsr, void* result, void* value)
        {
            // sqrtss xmm0, [esi+16]; movss [esi], xmm0
            Sse(mxcsr, null, result, 4, value, null, 4, [0xF3, 0x0F, 0x51, 0x46, 0x10, 0xF3, 0x0F, 0x11, 0x06]);
        }

        internal static void SubpsInternal(uint* mxcsr, void* left, void* right)
        {
            // movups xmm0, [esi]; subps xmm0, [esi+16]; movups [esi], xmm0
            Sse(mxcsr, null, left, 16, right, null, 16, [0x0F, 0x10, 0x06, 0x0F, 0x5C, 0x46, 0x10, 0x0F, 0x11, 0x06]);
        }

        internal static void DivpsInternal(uint* mxcsr, void* left, void* right)
        {
            // movups xmm0, [esi]; divps xmm0, [esi+16]; movups [esi], xmm0
            Sse(mxcsr, null, left, 16, right, null, 16, [0x0F, 0x10, 0x06, 0x0F, 0x5E, 0x46, 0x10, 0x0F, 0x11, 0x06]);
        }

        internal static void UcomisdInternal(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            // movsd xmm0, [esi+16]; ucomisd xmm0, [esi+32]
            Sse(mxcsr, eflags, null, 0, left, right, 8, [0xF2, 0x0F, 0x10, 0x46, 0x10, 0x66, 0x0F, 0x2E, 0x46, 0x20]);
        }

        internal static void SubsdInternal(uint* mxcsr, void* left, void* right)
        {
            // movsd xmm0, [esi]; subsd xmm0, [esi+16]; movsd [esi], xmm0
            Sse(mxcsr, null, left, 8, right, null, 8, [0xF2, 0x0F, 0x10, 0x06, 0xF2, 0x0F, 0x5C, 0x46, 0x10, 0xF2, 0x0F, 0x11, 0x06]);
        }

        internal static void CmppdInternal(uint* mxcsr, void* dst, void* src, byte type)
        {
            // movupd xmm0, [esi]; cmppd xmm0, [esi+16], type; movupd [esi], xmm0
            Sse(mxcsr, null, dst, 16, src, null, 16, [0x66, 0x0F, 0x10, 0x06, 0x66, 0x0F, 0xC2, 0x46, 0x10, type, 0x66, 0x0F, 0x11, 0x06]);
        }

        internal static void Cmpxchg8bInternal(uint* efl, uint* edx, uint* eax, uint* ecx, uint* ebx, ulong* right)
        {
            uint[] registers = Run([*eax, *ecx, *edx, *ebx], efl, null, null, right, 8, null, null, 0, [0x0F, 0xC7, 0x0E]); // cmpxchg8b [esi]
            *edx = registers[2];
            *eax = registers[0];
        }

        internal static void CpuidInternal(uint eaxVal, uint ecxVal, uint* retEax, uint* retEbx, uint* retEcx, uint* retEdx)
        {
            uint[] registers = Run([eaxVal, ecxVal, 0, 0], null, null, null, null, 0, null, null, 0, [0x0F, 0xA2]); // cpuid
            *retEax = registers[0];
            *retEbx = registers[3];
            *retEcx = registers[1];
            *retEdx = registers[2];
        }

        internal static void RdtscInternal(uint* retEax, uint* retEdx)
        {
            Wide(null, 0, 0, 0, retEdx, retEax, [0x0F, 0x31]); // rdtsc
        }

        internal static void Convert64To80Internal(double* value, void* outValue)
        {
            Fld64Internal(null, value, outValue);
        }

        internal static void Convert32To80Internal(float* value, void* outValue)
        {
            Fld32Internal(null, value, outValue);
        }

        internal static void Convert80To64Internal(void* value, double* outValue)
        {
            Fst64Internal(null, value, outValue);
        }

        internal static void Convert80To32Internal(void* value, float* outValue)
        {
            Fst32Internal(null, value, outValue);
        }

        internal static void Fst32Internal(ushort* sw, void* value, float* outValue)
        {
            X87(sw, outValue, 4, value, 10, [0xDB, 0x6E, 0x10, 0xD9, 0x1E]); // fld tbyte [esi+16]; fstp dword [esi]
        }

        internal static void Fst64Internal(ushort* sw, void* value, double* outValue)
        {
            X87(sw, outValue, 8, value, 10, [0xDB, 0x6E, 0x10, 0xDD, 0x1E]); // fld tbyte [esi+16]; fstp qword [esi]
        }

        internal static void Fst80Internal(ushort* sw, void* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 10, [0xDB, 0x6E, 0x10, 0xDB, 0x3E]); // fld tbyte [esi+16]; fstp tbyte [esi]
        }

        internal static void Fist16Internal(ushort* sw, void* value, ushort* outValue)
        {
            X87(sw, outValue, 2, value, 10, [0xDB, 0x6E, 0x10, 0xDF, 0x1E]); // fld tbyte [esi+16]; fistp word [esi]
        }

        internal static void Fist32Internal(ushort* sw, void* value, uint* outValue)
        {
            X87(sw, outValue, 4, value, 10, [0xDB, 0x6E, 0x10, 0xDB, 0x1E]); // fld tbyte [esi+16]; fistp dword [esi]
        }

        internal static void Fist64Internal(ushort* sw, void* value, ulong* outValue)
        {
            X87(sw, outValue, 8, value, 10, [0xDB, 0x6E, 0x10, 0xDF, 0x3E]); // fld tbyte [esi+16]; fistp qword [esi]
        }

        internal static void Fld32Internal(ushort* sw, float* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 4, [0xD9, 0x46, 0x10, 0xDB, 0x3E]); // fld dword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fld64Internal(ushort* sw, double* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 8, [0xDD, 0x46, 0x10, 0xDB, 0x3E]); // fld qword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fld80Internal(ushort* sw, void* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 10, [0xDB, 0x6E, 0x10, 0xDB, 0x3E]); // fld tbyte [esi+16]; fstp tbyte [esi]
        }

        internal static void Fild16Internal(ushort* sw, ushort* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 2, [0xDF, 0x46, 0x10, 0xDB, 0x3E]); // fild word [esi+16]; fstp tbyte [esi]
        }

        internal static void Fild32Internal(ushort* sw, uint* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 4, [0xDB, 0x46, 0x10, 0xDB, 0x3E]); // fild dword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fild64Internal(ushort* sw, ulong* value, void* outValue)
        {
            X87(sw, outValue, 10, value, 8, [0xDF, 0x6E, 0x10, 0xDB, 0x3E]); // fild qword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fadd32Internal(ushort* sw, void* dest, float* source)
        {
            X87(sw, dest, 10, source, 4, [0xDB, 0x2E, 0xD8, 0x46, 0x10, 0xDB, 0x3E]); // fld tbyte [esi]; fadd dword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fadd64Internal(ushort* sw, void* dest, double* source)
        {
            X87(sw, dest, 10, source, 8, [0xDB, 0x2E, 0xDC, 0x46, 0x10, 0xDB, 0x3E]); // fld tbyte [esi]; fadd qword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fadd80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; faddp st1, st0; fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xC1, 0xDB, 0x3E]);
        }

        internal static void Fsub32Internal(ushort* sw, void* dest, float* source)
        {
            X87(sw, dest, 10, source, 4, [0xDB, 0x2E, 0xD8, 0x66, 0x10, 0xDB, 0x3E]); // fld tbyte [esi]; fsub dword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fsub80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; fsubp st1, st0 (st1 - st0); fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xE9, 0xDB, 0x3E]);
        }

        internal static void Fsubr80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; fsubrp st1, st0 (st0 - st1); fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xE1, 0xDB, 0x3E]);
        }

        internal static void Fmul32Internal(ushort* sw, void* dest, float* source)
        {
            X87(sw, dest, 10, source, 4, [0xDB, 0x2E, 0xD8, 0x4E, 0x10, 0xDB, 0x3E]); // fld tbyte [esi]; fmul dword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fmul64Internal(ushort* sw, void* dest, double* source)
        {
            X87(sw, dest, 10, source, 8, [0xDB, 0x2E, 0xDC, 0x4E, 0x10, 0xDB, 0x3E]); // fld tbyte [esi]; fmul qword [esi+16]; fstp tbyte [esi]
        }

        internal static void Fmul80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; fmulp st1, st0; fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xC9, 0xDB, 0x3E]);
        }

        internal static void Fdiv80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; fdivp st1, st0 (st1 / st0); fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xF9, 0xDB, 0x3E]);
        }

        internal static void Fdivr80Internal(ushort* sw, void* dest, void* source)
        {
            // fld tbyte [esi]; fld tbyte [esi+16]; fdivrp st1, st0 (st0 / st1); fstp tbyte [esi]
            X87(sw, dest, 10, source, 10, [0xDB, 0x2E, 0xDB, 0x6E, 0x10, 0xDE, 0xF1, 0xDB, 0x3E]);
        }

        internal static void FsqrtInternal(ushort* sw, void* value)
        {
            X87(sw, value, 10, null, 0, [0xDB, 0x2E, 0xD9, 0xFA, 0xDB, 0x3E]); // fld tbyte [esi]; fsqrt; fstp tbyte [esi]
        }

        internal static void FcomiInternal(ushort* sw, uint* eflags, void* left, void* right)
        {
            // fld tbyte [esi+32]; fld tbyte [esi+16]; fcomi st0, st1; fstp st0; fstp st0
            Run([0, 0, 0, 0], eflags, sw, null, null, 0, left, right, 10, [0xDB, 0x6E, 0x20, 0xDB, 0x6E, 0x10, 0xDB, 0xF1, 0xDD, 0xD8, 0xDD, 0xD8]);
        }

        internal static void FabsInternal(ushort* sw, void* value)
        {
            X87(sw, value, 10, null, 0, [0xDB, 0x2E, 0xD9, 0xE1, 0xDB, 0x3E]); // fld tbyte [esi]; fabs; fstp tbyte [esi]
        }

        internal static void FsincosInternal(ushort* sw, void* st0, void* cos)
        {
            // The sine comes back at [esi] and the cosine at [esi+10].
            byte* both = stackalloc byte[20];
            Buffer.MemoryCopy(st0, both, 10, 10);
            X87(sw, both, 20, null, 0, [0xDB, 0x2E, 0xD9, 0xFB, 0xDB, 0x7E, 0x0A, 0xDB, 0x3E]); // fld tbyte [esi]; fsincos; fstp tbyte [esi+10]; fstp tbyte [esi]
            Buffer.MemoryCopy(both, st0, 10, 10);
            Buffer.MemoryCopy(both + 10, cos, 10, 10);
        }

        [DllImport("KERNEL32.dll")]
        internal static extern void* OpenThread(uint dwDesiredAccess, int bInheritHandle, uint dwThreadId);

        [DllImport("KERNEL32.dll")]
        internal static extern uint SuspendThread(void* hThread);

        [DllImport("KERNEL32.dll")]
        internal static extern uint ResumeThread(void* hThread);

        [DllImport("KERNEL32.dll")]
        internal static extern int CloseHandle(void* hThread);
    }
}
