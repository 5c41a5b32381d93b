/*
 * Checks the product table: colour temperature ranges that depend on firmware, a product that is
 * not a light, and the defaults for an unknown id.
 */
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class LifxProductTests
    {
        [Theory]
        [InlineData(1, 10, 2500, 9000)]
        [InlineData(1, 25, 2700, 2700)]
        [InlineData(1, 30, 2500, 9000)]
        public void RangeAppliesTheUpgradeEntriesTheFirmwareHas(int major, int minor, int min, int max)
        {
            int lo, hi;
            // For product 32 the range is 2500-9000 at firmware 1.10, narrows to 2700 at 1.25, and
            // is 2500-9000 again at 1.30.
            LifxProduct.find(32).range(major, minor, out lo, out hi);
            Assert.Equal(new[] { min, max }, new[] { lo, hi });
        }

        [Fact]
        public void FindTellsRelaysAndUnknownProducts()
        {
            Assert.False(LifxProduct.find(70).isLight);

            var unknown = LifxProduct.find(9999);
            int lo, hi;
            unknown.range(3, 70, out lo, out hi);
            Assert.Equal(new object[] { "Unknown Product #9999", true, true, 1500, 9000 }, new object[] { unknown.Name, unknown.isColor, unknown.isLight, lo, hi });
        }
    }
}
