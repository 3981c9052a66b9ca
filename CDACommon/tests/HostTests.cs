/*
 * CDACommon's jobs that go through the EHR host: parameters through the host session stand-in to
 * the RPMS stand-in server, and the SNOMED lookup service the session hands out. The host is
 * 005's test host (tests/Host.cs, linked): session calls run on its UI thread, as in the host.
 */
using System;
using CDACommon.VueCentric;
using FENLEVEL.VC.Common.Tests;
using Xunit;

namespace CDACommon.Tests
{
    public class HostTests
    {
        [Fact]
        public void ParametersReadAndWrittenOnTheServer()
        {
            Host.Ui(() =>
            {
                // Reading at every level finds the signed-on user's value first; a named level reads that one.
                Assert.Equal("125", XParRepository.GetPar("BEHCDA VIEWER ZOOM"));
                Assert.Equal("100", XParRepository.GetPar("BEHCDA VIEWER ZOOM", XParEntity.System));
                Assert.Equal("100", XParRepository.GetString("BEHCDA VIEWER ZOOM", "SYS"));
                Assert.Equal(new[] { "1^Allergies", "2^Problems" }, XParRepository.GetList("BEHCDA SECTION ORDER"));
                Assert.Equal(new[] { "First line", "Second line" }, XParRepository.GetWordProcessing("BEHCDA VIEWER NOTE"));
                Assert.Empty(XParRepository.GetWordProcessing("BEHCDA VIEWER NOTE", "USR"));

                Assert.Equal("1", XParRepository.SetPar("BEHCDA VIEWER ZOOM", "150"));
                Assert.Equal("150", XParRepository.GetPar("BEHCDA VIEWER ZOOM", XParEntity.User));
                XParRepository.SetString("BEHCDA VIEWER ZOOM", "90", "SYS");
                Assert.Equal("90", XParRepository.GetPar("BEHCDA VIEWER ZOOM", XParEntity.System));
            });
        }

        [Theory]
        [InlineData(XParEntity.Role, "CLS")]
        [InlineData((XParEntity)42, null)]
        public void EntityCodes(XParEntity entity, string code)
        {
            if (code == null)
                Assert.Throws<NotImplementedException>(() => entity.ToCode());
            else
                Assert.Equal(code, entity.ToCode());
        }

        [Fact]
        public void SnomedLookupThroughTheSession()
        {
            Host.Ui(() =>
            {
                Assert.False(SnomedService.IsAvailable);
                Assert.Throws<InvalidOperationException>(() => SnomedService.Execute("asthma"));

                Host.Session.RegisterObject(new BEHSNMDSvc.SNMDSVC());
                Assert.True(SnomedService.IsAvailable);
                Assert.Equal(new BEHSNMDSvc.SNMDSVC().Execute("asthma"), SnomedService.Execute("asthma"));
            });
        }
    }
}
