using System;
using BrateNex;
using Xunit;

namespace BrateNex.Tests
{
    public class HelperTests
    {
        [Fact]
        public void SetBitAndGetBitUseBitsOneToSixteen()
        {
            Assert.Equal(1, Helper.SetBit(0, 1, true));
            Assert.Equal(0x8004, Helper.SetBit(4, 16, true));
            Assert.Equal(0x7FFF, Helper.SetBit(0xFFFF, 16, false));
            Assert.Equal(4, Helper.SetBit(4, 1, false));
            Assert.True(Helper.GetBit(0x8000, 16));
            Assert.False(Helper.GetBit(0x8000, 15));
            Assert.True(Helper.GetBit(1, 1));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(17)]
        public void BitNumbersOutsideOneToSixteenAreRefused(int bitNumber)
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => Helper.SetBit(0, bitNumber, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => Helper.GetBit(0, bitNumber));
        }
    }
}
