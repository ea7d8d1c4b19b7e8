/*
 * Runs an 8-bit add, an 8-bit multiply, a double-to-80-bit conversion and CPUID leaf 0, printing
 * each result.
 */
using System;
using System.Text;
using RemoteASMNative;

unsafe
{
    uint eflags = 0;
    byte sum = 0xFF;
    AsmHelpers.Add8(&eflags, &sum, 0x01);
    // Bit 0 of eflags is the carry flag and bit 6 the zero flag; 0xFF + 0x01 is 0x100, which
    // truncates to 0x00 in a byte.
    Console.WriteLine($"add8 0xFF + 0x01 = 0x{sum:X2}, CF={eflags & 1} ZF={(eflags >> 6) & 1}");

    ushort ax;
    // 0xFF * 0xFF is 0xFE01, so the product needs all 16 bits of ax.
    AsmHelpers.Mul8(&eflags, 0xFF, 0xFF, &ax);
    Console.WriteLine($"mul8 0xFF * 0xFF = 0x{ax:X4}");

    double value = 1.5;
    byte[] extended = new byte[10];
    fixed (byte* outValue = extended)
    {
        AsmHelpers.Convert64To80(&value, outValue);
    }
    Console.WriteLine($"1.5 as 80-bit = {Convert.ToHexString(extended)}");

    uint eax, ebx, ecx, edx;
    AsmHelpers.Cpuid(0, 0, &eax, &ebx, &ecx, &edx);
    // CPUID leaf 0 returns the vendor string's bytes in EBX, EDX, ECX order.
    byte[] vendor = [.. BitConverter.GetBytes(ebx), .. BitConverter.GetBytes(edx), .. BitConverter.GetBytes(ecx)];
    Console.WriteLine($"cpuid 0: max leaf {eax}, vendor {Encoding.ASCII.GetString(vendor)}");
}
