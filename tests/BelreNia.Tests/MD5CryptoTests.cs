using BelreNia;
using Xunit;

namespace BelreNia.Tests
{
    public class MD5CryptoTests
    {
        [Fact]
        public void LoginDigestIsMd5OfAccountDigestAndPasswordDigest()
        {
            // printf demo | md5sum; printf 123456 | md5sum; then md5sum of the two hex strings joined
            Assert.Equal("9ea2cd9b9506679dc836d6bda34d5e60", new MD5Crypto("demo", "123456").MD5_UserLoginInfo);
        }
    }
}
