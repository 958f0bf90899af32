/*
 * Holds one bit per supported CAS latency in a 16-bit mask, where bit n stands for CL(n+4). So
 * 0x00E0 is CL9 | CL10 | CL11, and bit 15 has no name.
 */
using System;
using System.Xml.Serialization;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    [Flags]
    public enum XmpCasSupported : ushort
    {
        CL4 = 1<<0,
        CL5 = 1<<1,
        CL6 = 1<<2,
        CL7 = 1<<3,
        CL8 = 1<<4,
        CL9 = 1<<5,
        CL10 = 1<<6,
        CL11 = 1<<7,
        CL12 = 1<<8,
        CL13 = 1<<9,
        CL14 = 1<<10,
        CL15 = 1<<11,
        CL16 = 1<<12,
        CL17 = 1<<13,
        CL18 = 1<<14
    }
}
