/*
 * Checks that AuthResult reads the code, the error and the error description from a redirect
 * address's query, and that it leaves each of them null when the query lacks it.
 */
using System;
using PelneTra;
using Xunit;

namespace Tests
{
    public class AuthResultTests
    {
        [Fact]
        public void ReadsTheRedirectQuery()
        {
            AuthResult granted = new AuthResult(new Uri("https://login.live.com/oauth20_desktop.srf?code=M1a2b3&lc=2052"));
            Assert.Equal("M1a2b3", granted.AuthorizeCode);
            Assert.Null(granted.ErrorCode);

            // %20 in error_description comes back as a space, so the value is decoded.
            AuthResult denied = new AuthResult(new Uri("https://login.live.com/oauth20_desktop.srf?error=access_denied&error_description=The%20user%20denied%20access"));
            Assert.Null(denied.AuthorizeCode);
            Assert.Equal("access_denied", denied.ErrorCode);
            Assert.Equal("The user denied access", denied.ErrorDescription);

            // A redirect address without a query gives null for all three values, not empty
            // strings.
            AuthResult empty = new AuthResult(new Uri("https://login.live.com/oauth20_desktop.srf"));
            Assert.Null(empty.AuthorizeCode);
            Assert.Null(empty.ErrorCode);
            Assert.Null(empty.ErrorDescription);
        }
    }
}
