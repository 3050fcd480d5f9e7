using System;
using System.Runtime.InteropServices;
using MediaExchangeProxy;
using Xunit;

namespace Enterprise.Tests
{
    public class MediaExchangeProxyTests
    {
        [Fact]
        public void Placeholder() { Assert.NotNull(new MediaFactory()); }
    }
}
