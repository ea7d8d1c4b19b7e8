/*
 * Drives the AsmHelpers routines through pointers to local flag words, register values and memory,
 * then checks the results and status bits they write back. Each routine updates its operands and
 * an EFLAGS, MXCSR or x87 status word in place, and several calls run on the flags the previous
 * call left. To80 and From80 wrap the 64-to-80-bit conversions so the x87 tests can build and read
 * extended-precision operands as 10-byte arrays.
 */
using System;
using RemoteASMNative;
using Xunit;

/// <summary>
/// Through AsmHelpers as a caller uses it; expected values from the x86 architecture manual.
/// </summary>
public unsafe class AsmHelpersTests
{
    /// <summary>
    /// EFLAGS bit masks; the 0x2 used later is the EFLAGS reserved bit that is always set.
    /// </summary>
    private const uint CF = 0x1, PF = 0x4, AF = 0x10, ZF = 0x40, SF = 0x80, OF = 0x800;

    /// <summary>
    /// Keeps the six arithmetic status bits, so an assertion compares just those whatever else the
    /// register holds.
    /// </summary>
    private static uint Status(uint eflags) => eflags & (CF | PF | AF | ZF | SF | OF);

    private static byte[] To80(double value)
    {
        // The array is pinned so the helper can write all 10 bytes through a raw pointer; the
        // input double is a local, so taking its address needs no pinning.
        byte[] result = new byte[10];
        fixed (byte* outValue = result)
        {
            AsmHelpers.Convert64To80(&value, outValue);
        }
        return result;
    }

    private static double From80(byte[] value)
    {
        double result;
        fixed (byte* input = value)
        {
            AsmHelpers.Convert80To64(input, &result);
        }
        return result;
    }

    [Fact]
    public void AddAdcSubSbbWriteTheResultAndFlagsAndConsumeCarry()
    {
        // 0xFF + 1 = 0x100: the byte wraps to 0 (ZF, and even parity gives PF), the carry out sets
        // CF, and the low-nibble carry F+1 sets AF.
        uint flags = 0;
        byte b = 0xFF;
        AsmHelpers.Add8(&flags, &b, 1);
        Assert.Equal(0, b);
        Assert.Equal(CF | PF | AF | ZF, Status(flags));

        // The incoming carry is added: 0x10 + 0x20 + 1 = 0x31.
        flags = CF;
        b = 0x10;
        AsmHelpers.Adc8(&flags, &b, 0x20);
        Assert.Equal(0x31, b);

        // 1 - 2 borrows to 0xFFFF: CF from the borrow, SF from bit 15, AF from the low-nibble
        // borrow, and PF because low byte 0xFF has eight set bits.
        ushort w = 1;
        AsmHelpers.Sub16(&flags, &w, 2);
        Assert.Equal(0xFFFF, w);
        Assert.Equal(CF | SF | PF | AF, Status(flags));

        // 5 - 3 - 1 = 1 needs no borrow, so the preset CF is cleared.
        flags = CF;
        uint d = 5;
        AsmHelpers.Sbb32(&flags, &d, 3);
        Assert.Equal(1u, d);
        Assert.Equal(0u, flags & CF);
    }

    [Fact]
    public void MulAndImulGiveTheDoubleWidthProduct()
    {
        uint flags = 0;
        ushort ax, dx;
        // Signed 0x80 is -128, and -128 * 2 = -256 = 0xFF00; AH is not the sign extension of AL,
        // so OF and CF are set.
        AsmHelpers.Imul8(&flags, 0x80, 0x02, &ax);
        Assert.Equal(0xFF00, ax);
        Assert.Equal(OF | CF, flags & (OF | CF));

        // 255 * 255 = 65025 = 0xFE01, the full product in AX.
        AsmHelpers.Mul8(&flags, 0xFF, 0xFF, &ax);
        Assert.Equal(0xFE01, ax);

        // 0xFFFF squared is 0xFFFE0001, split high half to DX and low half to AX.
        AsmHelpers.Mul16(&flags, 0xFFFF, 0xFFFF, &dx, &ax);
        Assert.Equal((0xFFFE, 0x0001), (dx, ax));

        uint edx, eax;
        // -2 * 3 = -6; EDX all ones is just the sign extension of EAX, so OF and CF clear.
        AsmHelpers.Imul32(&flags, unchecked((uint)-2), 3, &edx, &eax);
        Assert.Equal((0xFFFFFFFFu, unchecked((uint)-6)), (edx, eax));
        Assert.Equal(0u, flags & (OF | CF));
    }

    [Fact]
    public void DivAndIdivGiveQuotientAndRemainderOrFault()
    {
        // The signed quotient truncates toward zero, so -7 / 2 gives -3 rather than -4.
        ushort ax = unchecked((ushort)-7);
        AsmHelpers.Idiv8(&ax, 2);
        Assert.Equal(0xFFFD, ax); // quotient -3 in AL, remainder -1 in AH

        // DX:AX is 0x00010005; dividing by 0x10 gives quotient 0x1000 in AX and remainder 5 in DX.
        ushort dx = 1;
        ax = 0x0005;
        AsmHelpers.Div16(&dx, &ax, 0x10);
        Assert.Equal((0x0005, 0x1000), (dx, ax));

        // EDX all ones sign-extends EAX, so the dividend is -100; -100 / 7 is -14 remainder -2.
        uint edx = 0xFFFFFFFF, eax = unchecked((uint)-100);
        AsmHelpers.Idiv32(&edx, &eax, 7);
        Assert.Equal((unchecked((uint)-2), unchecked((uint)-14)), (edx, eax));

        // Both a zero divisor and a quotient too wide for AL (0x1000 / 0x10 = 0x100) raise
        // DivideByZeroException.
        Assert.Throws<DivideByZeroException>(() => { ushort v = 0x1000; AsmHelpers.Div8(&v, 0); });
        Assert.Throws<DivideByZeroException>(() => { ushort v = 0x1000; AsmHelpers.Div8(&v, 0x10); });
    }

    [Fact]
    public void TestOrAndXorSetFlagsFromTheLogicalResult()
    {
        // 0x0F & 0xF0 = 0 sets ZF and PF; CF and OF start set to show the logical ops clear them.
        uint flags = CF | OF;
        AsmHelpers.Test8(&flags, 0x0F, 0xF0);
        Assert.Equal(ZF | PF, Status(flags));

        // Unlike Test8, And8 writes its result back: 0xF0 & 0x3C = 0x30.
        byte b = 0xF0;
        AsmHelpers.And8(&flags, &b, 0x3C);
        Assert.Equal(0x30, b);

        // 0x8001 sets SF from bit 15; its low byte 0x01 has one set bit, so PF stays clear.
        ushort w = 0x8000;
        AsmHelpers.Or16(&flags, &w, 0x0001);
        Assert.Equal(0x8001, w);
        Assert.Equal(SF, Status(flags));

        uint d = 0x1234;
        AsmHelpers.Xor32(&flags, &d, 0x1234);
        Assert.Equal(0u, d);
        Assert.Equal(ZF | PF, Status(flags));
    }

    [Fact]
    public void ShiftsMaskTheCountAndAZeroCountLeavesFlags()
    {
        // Shifting 0x81 left pushes bit 7 into CF; for a one-bit shift OF is result bit 7 XOR CF,
        // 0 XOR 1 = 1.
        uint flags = 0;
        byte b = 0x81;
        AsmHelpers.Shl8(&flags, &b, 1);
        Assert.Equal(0x02, b);
        Assert.Equal(CF | OF, flags & (CF | OF));

        // The count is masked to five bits, 33 & 31 = 1, so this is a single-bit shift.
        uint d = 0x80000000;
        AsmHelpers.Shr32(&flags, &d, 33);
        Assert.Equal(0x40000000u, d);

        // Sar copies the sign bit down: 0x80 becomes 0xC0.
        b = 0x80;
        AsmHelpers.Sar8(&flags, &b, 1);
        Assert.Equal(0xC0, b);

        // A count of 32 masks to 0, so neither the operand nor any flag, including reserved bit
        // 0x2, may change.
        flags = CF | ZF | SF | 0x2;
        ushort w = 0x1234;
        AsmHelpers.Shr16(&flags, &w, 32);
        Assert.Equal((0x1234, CF | ZF | SF | 0x2), (w, flags));

        // Shrd fills the vacated top byte from the low byte of the source: 0x12345678 >> 8 with
        // 0x01 on top.
        d = 0x12345678;
        AsmHelpers.Shrd32(&flags, &d, 0xABCDEF01, 8);
        Assert.Equal(0x01123456u, d);

        // Shld16 gives 0x2340 from the shift, plus the top nibble 0xA of the source in the low
        // nibble.
        w = 0x1234;
        AsmHelpers.Shld16(&flags, &w, 0xABCD, 4);
        Assert.Equal(0x234A, w);
    }

    [Fact]
    public void RotatesMoveBitsAroundAndIntoCarry()
    {
        // Bit 7 of 0x81 wraps to bit 0 and is copied to CF, giving 0x03.
        uint flags = 0;
        byte b = 0x81;
        AsmHelpers.Rol8(&flags, &b, 1);
        Assert.Equal((0x03, CF), (b, flags & CF));

        // Bit 0 wraps to bit 31 and CF.
        uint d = 1;
        AsmHelpers.Ror32(&flags, &d, 1);
        Assert.Equal((0x80000000u, CF), (d, flags & CF));
    }

    [Fact]
    public void BitTestsReportTheBitInCarryAndBsrFindsTheHighestBit()
    {
        // Bt copies bit 3 into CF and leaves the operand unchanged.
        uint flags = 0;
        uint d = 0b1000;
        AsmHelpers.Bt32(&flags, &d, 3);
        Assert.Equal((0b1000u, CF), (d, flags & CF));

        // The bit index is taken modulo the 16-bit width, so 17 sets bit 1; the old bit was 0, so
        // CF clears.
        ushort w = 0;
        AsmHelpers.Bts16(&flags, &w, 17);
        Assert.Equal((2, 0u), (w, flags & CF));

        // Btr reports the old bit 0 (1) in CF and clears it, 0xFF to 0xFE.
        d = 0xFF;
        AsmHelpers.Btr32(&flags, &d, 0);
        Assert.Equal((0xFEu, CF), (d, flags & CF));

        // The highest set bit of 0xF0 is bit 7; a nonzero source clears ZF.
        AsmHelpers.Bsr32(&flags, &d, 0x00F0);
        Assert.Equal((7u, 0u), (d, flags & ZF));

        // A zero source sets ZF; the destination is not asserted.
        AsmHelpers.Bsr16(&flags, &w, 0);
        Assert.Equal(ZF, flags & ZF);
    }

    [Fact]
    public void IncAndDecKeepCarryAndNegOf0x80Overflows()
    {
        // Inc wraps 0xFF to 0 and sets ZF but never touches CF, so the preset carry survives.
        uint flags = CF;
        byte b = 0xFF;
        AsmHelpers.Inc8(&flags, &b);
        Assert.Equal((0, CF | ZF), (b, flags & (CF | ZF)));

        // Dec wraps 0 to 0xFFFF with SF, and leaves CF clear as it started.
        flags = 0;
        ushort w = 0;
        AsmHelpers.Dec16(&flags, &w);
        Assert.Equal((0xFFFF, SF), (w, flags & (CF | SF)));

        // -(-128) has no 8-bit form, so 0x80 stays 0x80 with OF; CF is set because the operand was
        // nonzero.
        b = 0x80;
        AsmHelpers.Neg8(&flags, &b);
        Assert.Equal((0x80, OF | CF), (b, flags & (OF | CF)));

        // Negating zero is the one case that clears CF.
        uint d = 0;
        AsmHelpers.Neg32(&flags, &d);
        Assert.Equal(0u, flags & CF);
    }

    [Fact]
    public void SseArithmeticFollowsMxcsrRounding()
    {
        // 0x1F80 masks every exception and rounds to nearest; 1e-8 is under half the ulp just
        // below 1.0 (2^-24, about 6e-8), so the result rounds back to 1.0.
        uint mxcsr = 0x1F80;
        float left = 1.0f, right = 1e-8f;
        AsmHelpers.Subss(&mxcsr, &left, &right);
        Assert.Equal(1.0f, left);

        // Round-toward-zero instead drops to the next float below 1.0, bits 0x3F7FFFFF.
        mxcsr = 0x7F80; // round toward zero
        left = 1.0f;
        AsmHelpers.Subss(&mxcsr, &left, &right);
        Assert.Equal(0x3F7FFFFF, BitConverter.SingleToInt32Bits(left));
        Assert.Equal(0x7F80u, mxcsr);

        // Destination first, source second: sqrt(2.25) = 1.5 lands in root.
        float value = 2.25f, root = 0;
        AsmHelpers.Sqrtss(&mxcsr, &root, &value);
        Assert.Equal(1.5f, root);

        // Each of the four lanes is subtracted separately.
        float* lanes = stackalloc float[] { 5, 6, 7, 8 };
        float* others = stackalloc float[] { 1, 2, 3, 4 };
        AsmHelpers.Subps(&mxcsr, lanes, others);
        Assert.Equal(new float[] { 4, 4, 4, 4 }, new Span<float>(lanes, 4).ToArray());
    }

    [Fact]
    public void SseComparesSetFlagsAndLanesAndConversionsTruncate()
    {
        uint mxcsr = 0x1F80, flags = 0;
        float nan = float.NaN, one = 1, two = 2;
        // A NaN operand is unordered, which sets ZF, PF and CF together.
        AsmHelpers.Ucomiss(&mxcsr, &flags, &nan, &one);
        Assert.Equal(ZF | PF | CF, Status(flags));
        // 1 < 2 sets CF only.
        AsmHelpers.Comiss(&mxcsr, &flags, &one, &two);
        Assert.Equal(CF, Status(flags));

        double a = 2, b = 2;
        AsmHelpers.Ucomisd(&mxcsr, &flags, &a, &b);
        Assert.Equal(ZF, Status(flags));

        double* dst = stackalloc double[] { 1, 2 };
        double* src = stackalloc double[] { 1, 3 };
        // Predicate 0 writes all ones in a lane that compares equal and zero in one that does not.
        AsmHelpers.Cmppd(&mxcsr, dst, src, 0); // equal
        Assert.Equal(new ulong[] { ulong.MaxValue, 0 }, new Span<ulong>(dst, 2).ToArray());

        uint result;
        float f = -2.9f;
        // Truncation goes toward zero, so -2.9 becomes -2.
        AsmHelpers.Cvttss2si(&mxcsr, &result, &f);
        Assert.Equal(unchecked((uint)-2), result);
        double big = 1e10;
        // 1e10 is beyond the signed 32-bit range.
        AsmHelpers.Cvttsd2si(&mxcsr, &result, &big);
        Assert.Equal(0x80000000u, result); // integer indefinite
    }

    [Fact]
    public void Cmpxchg8bStoresOnAMatchAndLoadsOtherwise()
    {
        // EDX:EAX (1:2) matches the memory quadword, so ECX:EBX (3:4) is stored and ZF set.
        uint flags = 0, edx = 1, eax = 2, ecx = 3, ebx = 4;
        ulong memory = 0x0000000100000002;
        AsmHelpers.Cmpxchg8b(&flags, &edx, &eax, &ecx, &ebx, &memory);
        Assert.Equal((0x0000000300000004ul, ZF), (memory, flags & ZF));

        // Memory now holds 3:4, which no longer matches 1:2, so it is loaded into EDX:EAX and ZF
        // cleared.
        AsmHelpers.Cmpxchg8b(&flags, &edx, &eax, &ecx, &ebx, &memory);
        Assert.Equal((3u, 4u, 0u), (edx, eax, flags & ZF));
    }

    [Fact]
    public void CpuidNamesTheVendorAndRdtscAdvances()
    {
        uint eax, ebx, ecx, edx;
        // Leaf 0 returns the highest leaf in EAX and the vendor string in EBX, EDX, ECX order,
        // checked as printable ASCII.
        AsmHelpers.Cpuid(0, 0, &eax, &ebx, &ecx, &edx);
        Assert.True(eax >= 1);
        byte[] vendor = [.. BitConverter.GetBytes(ebx), .. BitConverter.GetBytes(edx), .. BitConverter.GetBytes(ecx)];
        Assert.All(vendor, c => Assert.InRange(c, 0x20, 0x7E));

        uint low1, high1, low2, high2;
        AsmHelpers.Rdtsc(&low1, &high1);
        AsmHelpers.Rdtsc(&low2, &high2);
        // Each pair is joined high:low into the 64-bit counter before comparing.
        Assert.True(((ulong)high2 << 32 | low2) > ((ulong)high1 << 32 | low1));
    }

    [Fact]
    public void ConversionsTo80BitAndBackKeepTheValue()
    {
        // 1.5 in extended form: exponent 0x3FFF and an explicit integer bit, so the mantissa is
        // 0xC000000000000000, stored little-endian.
        Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0xC0, 0xFF, 0x3F }, To80(1.5));
        Assert.Equal(-0.25, From80(To80(-0.25)));

        float single = 1.5f, back;
        byte[] extended = new byte[10];
        fixed (byte* outValue = extended)
        {
            AsmHelpers.Convert32To80(&single, outValue);
            AsmHelpers.Convert80To32(outValue, &back);
        }
        // 1.5 is exact in both widths, so the float path must produce the same bytes as the double
        // path.
        Assert.Equal(To80(1.5), extended);
        Assert.Equal(1.5f, back);
    }

    [Fact]
    public void X87LoadsAndStoresRoundAndStoreIntegerIndefinite()
    {
        ushort sw = 0;
        byte[] value = To80(2.5), copy = new byte[10];
        fixed (byte* p = value, q = copy)
        {
            uint i32;
            AsmHelpers.Fist32(&sw, p, &i32);
            Assert.Equal(2u, i32); // round to nearest even

            byte[] big = To80(1e6);
            fixed (byte* b = big)
            {
                ushort i16;
                // 1e6 does not fit in 16 bits, so the store gives the integer indefinite 0x8000.
                AsmHelpers.Fist16(&sw, b, &i16);
                Assert.Equal(0x8000, i16);
            }

            double d;
            AsmHelpers.Fst64(&sw, p, &d);
            Assert.Equal(2.5, d);

            ushort minusOne = 0xFFFF;
            // 0xFFFF read as a signed 16-bit integer is -1.
            AsmHelpers.Fild16(&sw, &minusOne, q);
            Assert.Equal(-1.0, From80(copy));

            float f = 0.5f;
            AsmHelpers.Fld32(&sw, &f, q);
            Assert.Equal(0.5, From80(copy));
        }
    }

    [Fact]
    public void X87ArithmeticIncludingReversedFormsAndFcomi()
    {
        ushort sw = 0;
        byte[] dest = To80(10), source = To80(4);
        fixed (byte* d = dest, s = source)
        {
            // First pointer is destination, second source: 10 - 4 = 6, then reversed 4 - 6 = -2, 4
            // / -2 = -2, -2 / 4 = -0.5.
            AsmHelpers.Fsub80(&sw, d, s);
            Assert.Equal(6.0, From80(dest));
            AsmHelpers.Fsubr80(&sw, d, s);
            Assert.Equal(-2.0, From80(dest));
            AsmHelpers.Fdivr80(&sw, d, s);
            Assert.Equal(-2.0, From80(dest));
            AsmHelpers.Fdiv80(&sw, d, s);
            Assert.Equal(-0.5, From80(dest));

            float f = 2.25f;
            // -0.5 + 2.25 = 1.75.
            AsmHelpers.Fadd32(&sw, d, &f);
            Assert.Equal(1.75, From80(dest));

            byte[] negative = To80(-2.25), square = To80(2.25);
            fixed (byte* n = negative, q = square)
            {
                AsmHelpers.Fabs(&sw, n);
                AsmHelpers.Fsqrt(&sw, q);
            }
            Assert.Equal((2.25, 1.5), (From80(negative), From80(square)));

            uint flags = 0;
            // 1.75 is below 4, so only CF is set.
            AsmHelpers.Fcomi(&sw, &flags, d, s);
            Assert.Equal(CF, Status(flags));

            byte[] zero = To80(0);
            fixed (byte* z = zero)
            {
                byte[] cos = new byte[10];
                fixed (byte* c = cos)
                {
                    // Sine goes into the first operand and cosine into the second: sin 0 = 0, cos
                    // 0 = 1.
                    AsmHelpers.Fsincos(&sw, z, c);
                }
                Assert.Equal((0.0, 1.0), (From80(zero), From80(cos)));

                AsmHelpers.Fdiv80(&sw, s, z);
                Assert.Equal(double.PositiveInfinity, From80(source));
                // Bit 2 of the status word is the zero-divide flag.
                Assert.Equal(0x4, sw & 0x4); // zero divide
            }
        }
    }
}
