/*
 * Decimal 59 and the BCD byte 0x59 must convert into each other.
 */
using TaltaTec;
using Xunit;

namespace TaltaTec.Tests
{
    public class TmsUtilitiesTests
    {
        [Fact]
        public void BcdConvertsBothWays()
        {
            Assert.Equal(0x59, TmsUtilities.ConvertToBcd(59));
            Assert.Equal(59, TmsUtilities.ConvertFromBcd(0x59));
        }
    }
}
