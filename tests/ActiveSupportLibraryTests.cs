using IXVEVO.ActiveSupportLibrary;
using Xunit;

namespace IXVEVO.SupportFramework.Tests
{
    public class ActiveSupportLibraryTests
    {
        [Fact]
        public void Crc32OfTheCheckString()
        {
            Assert.Equal(0xCBF43926L, new CRC32Util().getCRC32("123456789"));
        }
    }
}
