/*
 * CDACommon's jobs that go through the EHR host: parameters through the host session stand-in to
 * the RPMS stand-in server (in-process, free port, a copy of the sample data), and the SNOMED
 * lookup service the session hands out. Session calls run on a UI thread, as in the host.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CDACommon.VueCentric;
using CIA_CSS;
using Xunit;

namespace CDACommon.Tests
{
    public class HostFixture : IDisposable
    {
        private readonly string dataFile = Path.GetTempFileName();
        private Control ui;

        public HostFixture()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.txt"), dataFile, true);
            Server = new RpmsServer.Server(dataFile) { Log = TextWriter.Null };
            Server.Start(0);
            Environment.SetEnvironmentVariable("RPMS_SERVER", "127.0.0.1:" + Server.Port);
            Environment.SetEnvironmentVariable("RPMS_SIGNON", "CIAV;EHR1234;EHR1234!");
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    ui = new Control();
                    ui.CreateControl();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
            Ui(() => Session.SetSite("8001"));
        }

        public RpmsServer.Server Server { get; }

        public CSS_SessionClass Session => (CSS_SessionClass)new CSS_ServerClass().Session;

        /// <summary>Runs the action on the host's UI thread; what it throws is thrown here.</summary>
        public void Ui(Action action)
        {
            Exception error = null;
            ui.Invoke(new Action(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Dispose()
        {
            Ui(() =>
            {
                Session.Disconnect();
                Application.ExitThread();
            });
            Server.Stop();
            File.Delete(dataFile);
        }
    }

    public class HostTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture host;

        public HostTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ParametersReadAndWrittenOnTheServer()
        {
            host.Ui(() =>
            {
                // Reading at every level finds the signed-on user's value first; a named level reads that one.
                Assert.Equal("125", XParRepository.GetPar("BEHCDA VIEWER ZOOM"));
                Assert.Equal("100", XParRepository.GetPar("BEHCDA VIEWER ZOOM", XParEntity.System));
                Assert.Equal("100", XParRepository.GetString("BEHCDA VIEWER ZOOM", "SYS"));
                Assert.Equal(new[] { "1^Allergies", "2^Problems" }, XParRepository.GetList("BEHCDA SECTION ORDER"));
                Assert.Equal(new[] { "First line", "Second line" }, XParRepository.GetWordProcessing("BEHCDA VIEWER NOTE"));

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
            host.Ui(() =>
            {
                Assert.False(SnomedService.IsAvailable);
                Assert.Throws<InvalidOperationException>(() => SnomedService.Execute("asthma"));

                host.Session.RegisterObject(new BEHSNMDSvc.SNMDSVC());
                Assert.True(SnomedService.IsAvailable);
                Assert.Equal(new BEHSNMDSvc.SNMDSVC().Execute("asthma"), SnomedService.Execute("asthma"));
            });
        }
    }
}
