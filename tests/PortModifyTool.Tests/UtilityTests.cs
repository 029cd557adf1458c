/*
 * Checks that Utility can read the IP, port, account and password out of a connection string, and
 * write new values back in. The same shared ConnStr feeds most cases. Other cases cover a missing
 * port, a comma inside a password, a different key order and an empty IP. The rest cover dollar
 * signs in new values and Base64 encoding and decoding.
 */
using System;
using EVMETOR.eShop.PortModifyTool;
using Xunit;

namespace EVMETOR.eShop.PortModifyTool.Tests
{
    public class UtilityTests
    {
        private const string ConnStr = "Data Source=127.0.0.1,1433;Initial Catalog=eShop;User ID=sa;Password=abc123;";

        [Fact]
        public void Base64RoundTrips()
        {
            Assert.Equal("c2E6YWJjMTIz", Utility.EnBase64("sa:abc123"));
            Assert.Equal("sa:abc123", Utility.DeBase64("c2E6YWJjMTIz"));
        }

        [Fact]
        public void ReadsIpAndPort()
        {
            Assert.Equal("127.0.0.1", Utility.GetDataSourceIPFromConnStr(ConnStr));
            Assert.Equal("1433", Utility.GetPortFromConnStr(ConnStr));
        }

        [Fact]
        public void ReadsAccountAndPassword()
        {
            Assert.Equal("sa", Utility.GetAccountFromConnStr(ConnStr));
            Assert.Equal("abc123", Utility.GetPwdFromConnStr(ConnStr));
            // The password is still read when the string has no trailing semicolon.
            Assert.Equal("abc123", Utility.GetPwdFromConnStr(ConnStr.TrimEnd(';')));
            // User ID is found even when it comes after Password and ends the string.
            Assert.Equal("sa", Utility.GetAccountFromConnStr("Data Source=127.0.0.1,1433;Password=abc123;User ID=sa"));
        }

        [Fact]
        public void RewritesIpPortAccountAndPassword()
        {
            // A rewritten Data Source key comes out lowercased, while the other keys keep their
            // original casing.
            Assert.Equal("data source=10.0.0.5,14330;Initial Catalog=eShop;User ID=eshop;Password=secret;",
                Utility.GetNewConnStr(ConnStr, "10.0.0.5", "14330", "eshop", "secret"));
            // A comma inside the old password does not confuse the rewrite, and a missing trailing
            // semicolon stays missing.
            Assert.Equal("data source=10.0.0.5,14330;Initial Catalog=eShop;User ID=eshop;Password=secret",
                Utility.GetNewConnStr("Data Source=127.0.0.1,1433;Initial Catalog=eShop;User ID=sa;Password=a,123", "10.0.0.5", "14330", "eshop", "secret"));
            // Password and User ID keep their original order when both are replaced.
            Assert.Equal("data source=10.0.0.5,14330;Password=secret;User ID=eshop",
                Utility.GetNewConnStr("Data Source=127.0.0.1,1433;Password=abc123;User ID=sa", "10.0.0.5", "14330", "eshop", "secret"));
        }

        [Fact]
        public void DataSourceWithoutPortGivesEmptyIpAndPort()
        {
            // Without a comma in Data Source, IP and port are both empty, even if a later value
            // holds a comma.
            string connStr = "Data Source=127.0.0.1;Initial Catalog=eShop;";
            Assert.Equal(string.Empty, Utility.GetDataSourceIPFromConnStr(connStr));
            Assert.Equal(string.Empty, Utility.GetPortFromConnStr(connStr));
            connStr = "Data Source=127.0.0.1;Initial Catalog=eShop;Password=a,123;";
            Assert.Equal(string.Empty, Utility.GetDataSourceIPFromConnStr(connStr));
            Assert.Equal(string.Empty, Utility.GetPortFromConnStr(connStr));
        }

        [Fact]
        public void EmptyIpOrPortKeepsDataSourceButReplacesAccountAndPassword()
        {
            // An empty IP leaves Data Source untouched, casing included, but account and password
            // are still replaced.
            Assert.Equal("Data Source=127.0.0.1,1433;Initial Catalog=eShop;User ID=eshop;Password=secret;",
                Utility.GetNewConnStr(ConnStr, "", "14330", "eshop", "secret"));
        }

        [Fact]
        public void DollarInAccountAndPasswordComesOutAsWritten()
        {
            // Dollar signs in the new account and password must come out unchanged.
            Assert.Equal("data source=10.0.0.5,14330;Initial Catalog=eShop;User ID=$1;Password=p$w;",
                Utility.GetNewConnStr(ConnStr, "10.0.0.5", "14330", "$1", "p$w"));
        }

        [Fact]
        public void DeBase64OfNonBase64Throws()
        {
            // Invalid Base64 input throws FormatException instead of returning a value.
            Assert.Throws<FormatException>(() => Utility.DeBase64("not base64!"));
        }
    }
}
