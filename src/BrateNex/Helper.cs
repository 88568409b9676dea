/*
 * Reads and sets single flags in a 16-bit word by bit position counted from 1, rejecting positions
 * outside 1 to 16, and keeps static fields of state shared across the program.
 */
using System;

namespace BrateNex
{
    public class Helper
    {
        public static ushort SetBit(ushort b, int bitNumber, bool state)
        {
            if (bitNumber < 1 || bitNumber > 16) { throw new ArgumentOutOfRangeException("bitNumber", "Must be 1 - 16"); }

            // Position n uses mask 1 << (n - 1), so bit 16 is 0x8000; clearing ANDs with the
            // inverted mask, e.g. SetBit(5, 3, false) gives 1.
            if (!state) { return (ushort)(b & ~(1 << (bitNumber - 1))); }
            return (ushort)(b | (1 << (bitNumber - 1)));
        }

        public static bool GetBit(ushort b, int bitNumber)
        {
            if (bitNumber < 1 || bitNumber > 16) { throw new ArgumentOutOfRangeException("bitNumber", "Must be 1 - 16"); }

            return (b & (1 << (bitNumber - 1)) ) > 0;
        }

        public static bool bVisible = true;
        public static bool bNoHideAtOutsideClick = false;
        public static ushort wDeviceState = 0;
        public static bool bAutoBrightness = false;
    }
}
