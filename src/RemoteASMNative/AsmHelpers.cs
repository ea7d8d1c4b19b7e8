/*
 * Exposes a flat set of static, pointer-based entry points, each forwarding its arguments
 * unchanged to the Module1 routine of the same name with an Internal suffix. Arguments follow one
 * pattern: a flags word (eflags, mxcsr or sw) is passed by pointer, operands passed by pointer can
 * be read and written by the callee, and operands passed by value are only read. Nothing here
 * checks pointers for null or copies data, so callers must pass valid pinned or unmanaged memory.
 * The class holds no state, and every method is a one-line pass-through.
 */
namespace RemoteASMNative
{
    public class AsmHelpers
    {
        /// <summary>
        /// Add, Adc, Sub and Sbb share one shape per width: left is a pointer, so any result goes
        /// back into the caller's storage. Right is a value of the same width, and the flags word
        /// is passed by pointer so the callee can both read it and write it back.
        /// </summary>
        public static unsafe void Add8(uint* eflags, byte* left, byte right)
        {
            Module1.Add8Internal(eflags, left, right);
        }

        public static unsafe void Add16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Add16Internal(eflags, left, right);
        }

        public static unsafe void Add32(uint* eflags, uint* left, uint right)
        {
            Module1.Add32Internal(eflags, left, right);
        }


        public static unsafe void Adc8(uint* eflags, byte* left, byte right)
        {
            Module1.Adc8Internal(eflags, left, right);
        }

        public static unsafe void Adc16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Adc16Internal(eflags, left, right);
        }

        public static unsafe void Adc32(uint* eflags, uint* left, uint right)
        {
            Module1.Adc32Internal(eflags, left, right);
        }


        public static unsafe void Sub8(uint* eflags, byte* left, byte right)
        {
            Module1.Sub8Internal(eflags, left, right);
        }

        public static unsafe void Sub16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Sub16Internal(eflags, left, right);
        }

        public static unsafe void Sub32(uint* eflags, uint* left, uint right)
        {
            Module1.Sub32Internal(eflags, left, right);
        }


        public static unsafe void Sbb8(uint* eflags, byte* left, byte right)
        {
            Module1.Sbb8Internal(eflags, left, right);
        }

        public static unsafe void Sbb16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Sbb16Internal(eflags, left, right);
        }

        public static unsafe void Sbb32(uint* eflags, uint* left, uint right)
        {
            Module1.Sbb32Internal(eflags, left, right);
        }

        
        /// <summary>
        /// Both operands are values here, so results come back only through ax, the dx and ax pair,
        /// or the edx and eax pair. The 8-bit form therefore takes a ushort output, twice the
        /// operand width.
        /// </summary>
        public static unsafe void Imul8(uint* eflags, byte left, byte right, ushort* ax)
        {
            Module1.Imul8Internal(eflags, left, right, ax);
        }

        public static unsafe void Imul16(uint* eflags, ushort left, ushort right, ushort* dx, ushort* ax)
        {
            Module1.Imul16Internal(eflags, left, right, dx, ax);
        }

        public static unsafe void Imul32(uint* eflags, uint left, uint right, uint* edx, uint* eax)
        {
            Module1.Imul32Internal(eflags, left, right, edx, eax);
        }


        public static unsafe void Mul8(uint* eflags, byte left, byte right, ushort* ax)
        {
            Module1.Mul8Internal(eflags, left, right, ax);
        }

        public static unsafe void Mul16(uint* eflags, ushort left, ushort right, ushort* dx, ushort* ax)
        {
            Module1.Mul16Internal(eflags, left, right, dx, ax);
        }

        public static unsafe void Mul32(uint* eflags, uint left, uint right, uint* edx, uint* eax)
        {
            Module1.Mul32Internal(eflags, left, right, edx, eax);
        }

        
        /// <summary>
        /// The division wrappers take no flags pointer. The register pointers are the only way for
        /// the callee to read or return data, and the divisor is a value. A zero divisor is not
        /// checked here and is left entirely to the callee.
        /// </summary>
        public static unsafe void Idiv8(ushort* ax, byte divisor)
        {
            Module1.Idiv8Internal(ax, divisor);
        }

        public static unsafe void Idiv16(ushort* dx, ushort* ax, ushort divisor)
        {
            Module1.Idiv16Internal(dx, ax, divisor);
        }

        public static unsafe void Idiv32(uint* edx, uint* eax, uint divisor)
        {
            Module1.Idiv32Internal(edx, eax, divisor);
        }


        public static unsafe void Div8(ushort* ax, byte divisor)
        {
            Module1.Div8Internal(ax, divisor);
        }

        public static unsafe void Div16(ushort* dx, ushort* ax, ushort divisor)
        {
            Module1.Div16Internal(dx, ax, divisor);
        }

        public static unsafe void Div32(uint* edx, uint* eax, uint divisor)
        {
            Module1.Div32Internal(edx, eax, divisor);
        }


        /// <summary>
        /// Test takes both operands by value, so unlike And it cannot change the caller's operands.
        /// Only the eflags word can be written.
        /// </summary>
        public static unsafe void Test8(uint* eflags, byte left, byte right)
        {
            Module1.Test8Internal(eflags, left, right);
        }

        public static unsafe void Test16(uint* eflags, ushort left, ushort right)
        {
            Module1.Test16Internal(eflags, left, right);
        }

        public static unsafe void Test32(uint* eflags, uint left, uint right)
        {
            Module1.Test32Internal(eflags, left, right);
        }


        /// <summary>
        /// Or, And and Xor use the same pointer-left, value-right shape as Add, with eflags passed
        /// by pointer.
        /// </summary>
        public static unsafe void Or8(uint* eflags, byte* left, byte right)
        {
            Module1.Or8Internal(eflags, left, right);
        }

        public static unsafe void Or16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Or16Internal(eflags, left, right);
        }

        public static unsafe void Or32(uint* eflags, uint* left, uint right)
        {
            Module1.Or32Internal(eflags, left, right);
        }


        public static unsafe void And8(uint* eflags, byte* left, byte right)
        {
            Module1.And8Internal(eflags, left, right);
        }

        public static unsafe void And16(uint* eflags, ushort* left, ushort right)
        {
            Module1.And16Internal(eflags, left, right);
        }

        public static unsafe void And32(uint* eflags, uint* left, uint right)
        {
            Module1.And32Internal(eflags, left, right);
        }


        public static unsafe void Xor8(uint* eflags, byte* left, byte right)
        {
            Module1.Xor8Internal(eflags, left, right);
        }

        public static unsafe void Xor16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Xor16Internal(eflags, left, right);
        }

        public static unsafe void Xor32(uint* eflags, uint* left, uint right)
        {
            Module1.Xor32Internal(eflags, left, right);
        }


        /// <summary>
        /// Shift and rotate counts are always a byte, whatever the operand width. Shr16 and Shr32
        /// therefore pair a wider left with a byte right, and any count larger than the width is
        /// passed on untouched.
        /// </summary>
        public static unsafe void Shr8(uint* eflags, byte* left, byte right)
        {
            Module1.Shr8Internal(eflags, left, right);
        }

        public static unsafe void Shr16(uint* eflags, ushort* left, byte right)
        {
            Module1.Shr16Internal(eflags, left, right);
        }

        public static unsafe void Shr32(uint* eflags, uint* left, byte right)
        {
            Module1.Shr32Internal(eflags, left, right);
        }


        /// <summary>
        /// The double shifts add mid, which is passed by value and so only read. Left is the one
        /// operand that can be written.
        /// </summary>
        public static unsafe void Shrd16(uint* eflags, ushort* left, ushort mid, byte right)
        {
            Module1.Shrd16Internal(eflags, left, mid, right);
        }

        public static unsafe void Shrd32(uint* eflags, uint* left, uint mid, byte right)
        {
            Module1.Shrd32Internal(eflags, left, mid, right);
        }


        public static unsafe void Shl8(uint* eflags, byte* left, byte right)
        {
            Module1.Shl8Internal(eflags, left, right);
        }

        public static unsafe void Shl16(uint* eflags, ushort* left, byte right)
        {
            Module1.Shl16Internal(eflags, left, right);
        }

        public static unsafe void Shl32(uint* eflags, uint* left, byte right)
        {
            Module1.Shl32Internal(eflags, left, right);
        }


        public static unsafe void Shld16(uint* eflags, ushort* left, ushort mid, byte right)
        {
            Module1.Shld16Internal(eflags, left, mid, right);
        }

        public static unsafe void Shld32(uint* eflags, uint* left, uint mid, byte right)
        {
            Module1.Shld32Internal(eflags, left, mid, right);
        }


        public static unsafe void Sar8(uint* eflags, byte* left, byte right)
        {
            Module1.Sar8Internal(eflags, left, right);
        }

        public static unsafe void Sar16(uint* eflags, ushort* left, byte right)
        {
            Module1.Sar16Internal(eflags, left, right);
        }

        public static unsafe void Sar32(uint* eflags, uint* left, byte right)
        {
            Module1.Sar32Internal(eflags, left, right);
        }


        /// <summary>
        /// Rotates follow the shift shape exactly: pointer left, byte count and eflags pointer.
        /// </summary>
        public static unsafe void Rol8(uint* eflags, byte* left, byte right)
        {
            Module1.Rol8Internal(eflags, left, right);
        }

        public static unsafe void Rol16(uint* eflags, ushort* left, byte right)
        {
            Module1.Rol16Internal(eflags, left, right);
        }

        public static unsafe void Rol32(uint* eflags, uint* left, byte right)
        {
            Module1.Rol32Internal(eflags, left, right);
        }


        public static unsafe void Ror8(uint* eflags, byte* left, byte right)
        {
            Module1.Ror8Internal(eflags, left, right);
        }

        public static unsafe void Ror16(uint* eflags, ushort* left, byte right)
        {
            Module1.Ror16Internal(eflags, left, right);
        }

        public static unsafe void Ror32(uint* eflags, uint* left, byte right)
        {
            Module1.Ror32Internal(eflags, left, right);
        }


        /// <summary>
        /// Bit operations exist only for 16 and 32 bits. The index right is passed at the operand
        /// width, not as a byte as the shift counts are, and any range handling of it is up to the
        /// callee.
        /// </summary>
        public static unsafe void Bt16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Bt16Internal(eflags, left, right);
        }

        public static unsafe void Bt32(uint* eflags, uint* left, uint right)
        {
            Module1.Bt32Internal(eflags, left, right);
        }

        public static unsafe void Bts16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Bts16Internal(eflags, left, right);
        }

        public static unsafe void Bts32(uint* eflags, uint* left, uint right)
        {
            Module1.Bts32Internal(eflags, left, right);
        }

        public static unsafe void Btr16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Btr16Internal(eflags, left, right);
        }

        public static unsafe void Btr32(uint* eflags, uint* left, uint right)
        {
            Module1.Btr32Internal(eflags, left, right);
        }

        /// <summary>
        /// Bsr keeps the Bt parameter order, with left the pointer and right the value.
        /// </summary>
        public static unsafe void Bsr16(uint* eflags, ushort* left, ushort right)
        {
            Module1.Bsr16Internal(eflags, left, right);
        }

        public static unsafe void Bsr32(uint* eflags, uint* left, uint right)
        {
            Module1.Bsr32Internal(eflags, left, right);
        }


        /// <summary>
        /// Inc, Dec and Neg are single-operand forms: val is the only operand, so input and any
        /// result share the caller's storage through that pointer.
        /// </summary>
        public static unsafe void Inc8(uint* eflags, byte* val)
        {
            Module1.Inc8Internal(eflags, val);
        }

        public static unsafe void Inc16(uint* eflags, ushort* val)
        {
            Module1.Inc16Internal(eflags, val);
        }

        public static unsafe void Inc32(uint* eflags, uint* val)
        {
            Module1.Inc32Internal(eflags, val);
        }


        public static unsafe void Dec8(uint* eflags, byte* val)
        {
            Module1.Dec8Internal(eflags, val);
        }

        public static unsafe void Dec16(uint* eflags, ushort* val)
        {
            Module1.Dec16Internal(eflags, val);
        }

        public static unsafe void Dec32(uint* eflags, uint* val)
        {
            Module1.Dec32Internal(eflags, val);
        }


        public static unsafe void Neg8(uint* eflags, byte* val)
        {
            Module1.Neg8Internal(eflags, val);
        }

        public static unsafe void Neg16(uint* eflags, ushort* val)
        {
            Module1.Neg16Internal(eflags, val);
        }

        public static unsafe void Neg32(uint* eflags, uint* val)
        {
            Module1.Neg32Internal(eflags, val);
        }


        /// <summary>
        /// The SSE-style wrappers take the mxcsr word in place of eflags. Right is untyped void*,
        /// so its size and layout are whatever the callee reads, while left is typed as a uint.
        /// </summary>
        public static unsafe void Cvttss2si(uint* mxcsr, uint* left, void* right)
        {
            Module1.Cvttss2siInternal(mxcsr, left, right);
        }

        public static unsafe void Cvttsd2si(uint* mxcsr, uint* left, void* right)
        {
            Module1.Cvttsd2siInternal(mxcsr, left, right);
        }


        /// <summary>
        /// Comparisons take both mxcsr and eflags pointers, so the callee can update either word.
        /// The operands are untyped pointers.
        /// </summary>
        public static unsafe void Comiss(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            Module1.ComissInternal(mxcsr, eflags, left, right);
        }

        public static unsafe void Ucomiss(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            Module1.UcomissInternal(mxcsr, eflags, left, right);
        }


        /// <summary>
        /// Only left and right are given, so any result must be written through one of these two
        /// pointers.
        /// </summary>
        public static unsafe void Subss(uint* mxcsr, void* left, void* right)
        {
            Module1.SubssInternal(mxcsr, left, right);
        }

        public static unsafe void Mulss(uint* mxcsr, void* left, void* right)
        {
            Module1.MulssInternal(mxcsr, left, right);
        }

        /// <summary>
        /// Unlike Subss and Mulss, Sqrtss has a separate result pointer, so value can stay
        /// unchanged by the call.
        /// </summary>
        public static unsafe void Sqrtss(uint* mxcsr, void* result, void* value)
        {
            Module1.SqrtssInternal(mxcsr, result, value);
        }

        
        /// <summary>
        /// The packed forms share the scalar signature. The amount of memory touched behind each
        /// void* is set by the callee, so buffers must be large enough for it.
        /// </summary>
        public static unsafe void Subps(uint* mxcsr, void* left, void* right)
        {
            Module1.SubpsInternal(mxcsr, left, right);
        }

        public static unsafe void Divps(uint* mxcsr, void* left, void* right)
        {
            Module1.DivpsInternal(mxcsr, left, right);
        }


        public static unsafe void Ucomisd(uint* mxcsr, uint* eflags, void* left, void* right)
        {
            Module1.UcomisdInternal(mxcsr, eflags, left, right);
        }

        public static unsafe void Subsd(uint* mxcsr, void* left, void* right)
        {
            Module1.SubsdInternal(mxcsr, left, right);
        }

        
        /// <summary>
        /// The byte type is forwarded as-is, and its meaning is decided entirely by the callee.
        /// </summary>
        public static unsafe void Cmppd(uint* mxcsr, void* dst, void* src, byte type)
        {
            Module1.CmppdInternal(mxcsr, dst, src, type);
        }


        /// <summary>
        /// Four register pointers plus a ulong memory operand are all writable. The flags pointer
        /// is named efl here, where the other wrappers call it eflags.
        /// </summary>
        public static unsafe void Cmpxchg8b(uint* efl, uint* edx, uint* eax, uint* ecx, uint* ebx, ulong* right)
        {
            Module1.Cmpxchg8bInternal(efl, edx, eax, ecx, ebx, right);
        }

        /// <summary>
        /// Inputs go in by value and all four outputs come back through pointers, so the caller
        /// must supply four writable uint locations.
        /// </summary>
        public static unsafe void Cpuid(uint eaxVal, uint ecxVal, uint* retEax, uint* retEbx, uint* retEcx, uint* retEdx)
        {
            Module1.CpuidInternal(eaxVal, ecxVal, retEax, retEbx, retEcx, retEdx);
        }

        /// <summary>
        /// Takes no inputs at all; both parameters are output pointers.
        /// </summary>
        public static unsafe void Rdtsc(uint* retEax, uint* retEdx)
        {
            Module1.RdtscInternal(retEax, retEdx);
        }


        /// <summary>
        /// C# has no primitive matching the type named 80, so that side is void* while the other
        /// uses float or double. The caller must supply a buffer of whatever size the callee
        /// expects.
        /// </summary>
        public static unsafe void Convert64To80(double* value, void* outValue) 
        {
            Module1.Convert64To80Internal(value, outValue);
        }

        public static unsafe void Convert32To80(float* value, void* outValue) 
        {
            Module1.Convert32To80Internal(value, outValue);
        }

        public static unsafe void Convert80To64(void* value, double* outValue) 
        {
            Module1.Convert80To64Internal(value, outValue);
        }

        public static unsafe void Convert80To32(void* value, float* outValue) 
        {
            Module1.Convert80To32Internal(value, outValue);
        }


        /// <summary>
        /// The x87-style wrappers carry the status word sw as a ushort pointer instead of eflags.
        /// In the store forms, value is untyped and outValue is typed by width.
        /// </summary>
        public static unsafe void Fst32(ushort* sw, void* value, float* outValue)
        {
            Module1.Fst32Internal(sw, value, outValue);
        }

        public static unsafe void Fst64(ushort* sw, void* value, double* outValue)
        {
            Module1.Fst64Internal(sw, value, outValue);
        }

        public static unsafe void Fst80(ushort* sw, void* value, void* outValue)
        {
            Module1.Fst80Internal(sw, value, outValue);
        }


        /// <summary>
        /// Integer results are typed as unsigned ushort, uint and ulong. Any signed reading of
        /// those bits is up to the caller.
        /// </summary>
        public static unsafe void Fist16(ushort* sw, void* value, ushort* outValue)
        {
            Module1.Fist16Internal(sw, value, outValue);
        }

        public static unsafe void Fist32(ushort* sw, void* value, uint* outValue)
        {
            Module1.Fist32Internal(sw, value, outValue);
        }

        public static unsafe void Fist64(ushort* sw, void* value, ulong* outValue)
        {
            Module1.Fist64Internal(sw, value, outValue);
        }


        /// <summary>
        /// The load forms reverse the store shape: the typed input is value and the untyped output
        /// is outValue.
        /// </summary>
        public static unsafe void Fld32(ushort* sw, float* value, void* outValue)
        {
            Module1.Fld32Internal(sw, value, outValue);
        }

        public static unsafe void Fld64(ushort* sw, double* value, void* outValue)
        {
            Module1.Fld64Internal(sw, value, outValue);
        }

        public static unsafe void Fld80(ushort* sw, void* value, void* outValue)
        {
            Module1.Fld80Internal(sw, value, outValue);
        }


        /// <summary>
        /// Fild takes the integer input through a pointer, not by value, unlike the integer ALU
        /// wrappers.
        /// </summary>
        public static unsafe void Fild16(ushort* sw, ushort* value, void* outValue)
        {
            Module1.Fild16Internal(sw, value, outValue);
        }

        public static unsafe void Fild32(ushort* sw, uint* value, void* outValue)
        {
            Module1.Fild32Internal(sw, value, outValue);
        }

        public static unsafe void Fild64(ushort* sw, ulong* value, void* outValue)
        {
            Module1.Fild64Internal(sw, value, outValue);
        }


        /// <summary>
        /// Dest is untyped and source is typed by width, except in the 80 form where both are
        /// void*.
        /// </summary>
        public static unsafe void Fadd32(ushort* sw, void* dest, float* source)
        {
            Module1.Fadd32Internal(sw, dest, source);
        }

        public static unsafe void Fadd64(ushort* sw, void* dest, double* source)
        {
            Module1.Fadd64Internal(sw, dest, source);
        }

        public static unsafe void Fadd80(ushort* sw, void* dest, void* source)
        {
            Module1.Fadd80Internal(sw, dest, source);
        }


        /// <summary>
        /// Fsub has only 32 and 80 source forms; there is no 64 form here.
        /// </summary>
        public static unsafe void Fsub32(ushort* sw, void* dest, float* source)
        {
            Module1.Fsub32Internal(sw, dest, source);
        }

        public static unsafe void Fsub80(ushort* sw, void* dest, void* source)
        {
            Module1.Fsub80Internal(sw, dest, source);
        }

        public static unsafe void Fsubr80(ushort* sw, void* dest, void* source)
        {
            Module1.Fsubr80Internal(sw, dest, source);
        }


        public static unsafe void Fmul32(ushort* sw, void* dest, float* source)
        {
            Module1.Fmul32Internal(sw, dest, source);
        }

        public static unsafe void Fmul64(ushort* sw, void* dest, double* source)
        {
            Module1.Fmul64Internal(sw, dest, source);
        }

        public static unsafe void Fmul80(ushort* sw, void* dest, void* source)
        {
            Module1.Fmul80Internal(sw, dest, source);
        }


        /// <summary>
        /// Division is offered only with untyped 80 operands on both sides.
        /// </summary>
        public static unsafe void Fdiv80(ushort* sw, void* dest, void* source)
        {
            Module1.Fdiv80Internal(sw, dest, source);
        }


        public static unsafe void Fdivr80(ushort* sw, void* dest, void* source)
        {
            Module1.Fdivr80Internal(sw, dest, source);
        }


        /// <summary>
        /// Fsqrt and Fabs take a single value pointer, so any result must go back through it.
        /// </summary>
        public static unsafe void Fsqrt(ushort* sw, void* value)
        {
            Module1.FsqrtInternal(sw, value);
        }


        /// <summary>
        /// Fcomi takes both the x87 status word and eflags, letting the callee update either one.
        /// </summary>
        public static unsafe void Fcomi(ushort* sw, uint* eflags, void* left, void* right)
        {
            Module1.FcomiInternal(sw, eflags, left, right);
        }


        public static unsafe void Fabs(ushort* sw, void* value)
        {
            Module1.FabsInternal(sw, value);
        }


        /// <summary>
        /// The two separate pointers, st0 and cos, let the callee return two values from one call.
        /// </summary>
        public static unsafe void Fsincos(ushort* sw, void* st0, void* cos)
        {
            Module1.FsincosInternal(sw, st0, cos);
        }
    }
}
