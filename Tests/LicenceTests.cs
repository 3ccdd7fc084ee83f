using System;
using Dalronia.Core;
using Xunit;

namespace Dalronia.Tests
{
    // The project holds no licence module: once the engine loads its key (as APEngine.Init does),
    // every licensed call stops at the licence check.
    public class LicenceTests
    {
        [Fact]
        public void WithoutALicenceModuleTheCheckRefuses()
        {
            Security.Load(null);
            Exception error = Assert.Throws<Exception>(() => FloatBounds.IsLicensed());
            Assert.Equal("Invalid or expired licence.", error.Message);
            Assert.Throws<Exception>(() => FloatBounds.IsEvaluation());
        }
    }
}
