/*
 * BEHEPCSMon's jobs end to end through the program's own classes as Startup joins them (the jobs
 * come from the JobFactory Startup hands to the scheduler), against the RPMS stand-in server
 * in-process, the NTP responder (on 127.0.0.2:123) and the sample CRL served over HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BEHEPCSMon;
using BEHEPCSMon.Alert;
using BEHEPCSMon.Broker;
using BEHEPCSMon.CertificateCheck;
using BEHEPCSMon.Common;
using BEHEPCSMon.Config;
using BEHEPCSMon.RevocationChecking;
using BEHEPCSMon.TimeCheck;
using FluentScheduler;
using NLog.Config;
using NLog.Targets;
using RpmsServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance per test, so servers and dataFiles belong to one test and Dispose
/// stops and deletes them. The static log, the program started once and config.json are shared by
/// all tests, which works only because the assembly attribute above runs the tests one at a time.
/// </summary>
public class JobTests : IDisposable
{
    private static readonly MemoryTarget Log = new MemoryTarget { Layout = "${event-properties:item=Job} ${event-properties:item=Tenant} ${message}" };
    /// <summary>
    /// Static initializers run in field order, so the CRL server is up, and its base URL known,
    /// before StartProgram can run through Started.
    /// </summary>
    private static readonly string Crl = ServeCrls();
    /// <summary>
    /// Lazy makes the program start at most once per test run, on the first Started.Value; the
    /// value records whether the first job runs ended in time.
    /// </summary>
    private static readonly Lazy<bool> Started = new Lazy<bool>(StartProgram);
    // The time servers the tests' App.config names: a loopback address of their own, so that a
    // stand-in started by hand on 127.0.0.1 doesn't answer them.
    private const string Ntp = "127.0.0.2";
    private readonly List<Server> servers = new List<Server>();
    private readonly List<string> dataFiles = new List<string>();

    /// <summary>
    /// A minimal IServiceProxy that lets a test build a BMXRemoteSession for one tenant without
    /// going through the scheduler.
    /// </summary>
    private class Proxy : IServiceProxy
    {
        public Tenant Tenant { get; set; }
        public string Job { get; set; }
    }

    /// <summary>
    /// Logging is set up before Startup so the jobs' first lines are captured. Deleting config.json
    /// makes the program start with no tenants, which is what Startup_WithNoTenants checks.
    /// </summary>
    private static bool StartProgram()
    {
        var config = new LoggingConfiguration();
        config.AddRuleForAllLevels(Log);
        NLog.LogManager.Configuration = config;
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json"));
        // Counts two JobEnd events, one for each of the two jobs; the handler is added before Run
        // so no end is missed, and false comes back if both have not ended within 30 seconds.
        var ended = new CountdownEvent(2);
        JobManager.JobEnd += e => ended.Signal();
        new Startup(false).Run();
        return ended.Wait(TimeSpan.FromSeconds(30));
    }

    private static string ServeCrls()
    {
        // Binding port 0 lets the OS pick a free port; the probe is stopped at once so that
        // HttpListener can take the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        new Thread(() =>
        {
            while (true)
            {
                // Each request is answered with the file in the output folder named by the URL's
                // last segment, so ".../ca.crl" serves BaseDirectory\ca.crl.
                var context = http.GetContext();
                var crl = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, context.Request.Url.Segments.Last()));
                context.Response.OutputStream.Write(crl, 0, crl.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        // The URL ends with "/", so callers append a file name such as "ca.crl".
        return url;
    }

    private Server Serve()
    {
        // Every server gets its own copy of the sample data, with the sample's CRL address swapped
        // for this run's HTTP server, so tests do not share or change each other's rows.
        var data = Path.GetTempFileName();
        dataFiles.Add(data);
        File.WriteAllText(data, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.txt"))
            .Replace("http://127.0.0.1:8123/", Crl));
        var server = new Server(data) { Log = TextWriter.Null };
        // Port 0 lets the server choose a free port; tests read it back from server.Port.
        server.Start(0);
        servers.Add(server);
        return server;
    }

    /// <summary>
    /// By default the verify code is the one the sample data accepts; pass another to get rejected
    /// credentials.
    /// </summary>
    private static Tenant TenantOf(int port, string verifyCode = "EPCS1234!") =>
        new Tenant { Ip = "127.0.0.1", Port = port, Namespace = "BEHO", AccessCode = "EPCS1234", VerifyCode = verifyCode };

    private static void RunWith<T>(params Tenant[] tenants) where T : IJob
    {
        // RunWith saves the tenants to config.json and then runs the job synchronously on the test
        // thread, using the JobFactory the program set up; the tests rely on that job reading the
        // tenants saved just before.
        Assert.True(Started.Value);
        new AppSettingsService().Save(new AppSettings { Tenants = tenants.ToList() });
        JobManager.JobFactory.GetJobInstance<T>().Execute();
    }

    /// <summary>
    /// Copies the log to an array first, since job threads may still be adding lines while the
    /// filter runs.
    /// </summary>
    private static IEnumerable<string> Lines(int port) => Log.Logs.ToArray().Where(l => l.Contains($"127.0.0.1:{port} "));

    private static string Status(Server server, string serial)
    {
        // The server's threads may change the data, so the read takes the same lock; column 1 of a
        // cert row is its status, "-" while nothing was pushed.
        lock (server.Data)
            return server.Data.Find("cert", serial)[1];
    }

    /// <summary>
    /// Column 2 of every audit row in order, e.g. "EPCS01,EPCS03".
    /// </summary>
    private static string Audits(Server server) => string.Join(",", server.Data.Rows("audit").Select(a => a[2]));

    public void Dispose()
    {
        servers.ForEach(s => s.Stop());
        dataFiles.ForEach(File.Delete);
    }

    [Fact]
    public void Startup_WithNoTenants_LogsInvalidConfigurationForBothJobs()
    {
        // Calling Started.Value here also starts the program when this test runs first; both jobs
        // then run with no tenants configured.
        Assert.True(Started.Value);
        foreach (var job in new[] { Constants.CertificateCheck, Constants.TimeCheck })
            Assert.Contains(Log.Logs.ToArray(), l => l.StartsWith(job) && l.Contains("Invalid Configuration"));
    }

    [Fact]
    public void CertificateCheck_PushesTheResolvedStatuses_AndLeavesTheUnreachableOneUnpushed()
    {
        var server = Serve();
        RunWith<TenantAwareCertificateCheckJob>(TenantOf(server.Port));
        // Three of the sample's four certificates get a status (R, R, V); 4A6B stays "-" and is
        // the one counted as not checked.
        Assert.Equal(new[] { "R", "R", "V", "-" }, new[] { "1A2B", "8F3C", "2C4D", "4A6B" }.Select(s => Status(server, s)));
        Assert.Contains(Lines(server.Port), l => l.Contains("3 certificates updated. Could not check 1 certificates."));
    }

    [Fact]
    public void NewCertificate_RaisedOnTheServer_IsCheckedAndPushedWithoutWaitingForTheSchedule()
    {
        var server = Serve();
        RunWith<TenantAwareCertificateCheckJob>(TenantOf(server.Port));
        // The new certificate lists an unreachable CRL address first and the served one second, so
        // reaching "V" needs the check to go on to the second address.
        server.RunCommand($"newcert 5C7D http://127.0.0.1:1/ca.crl {Crl}ca.crl");
        Assert.True(SpinWait.SpinUntil(() => Status(server, "5C7D") == "V", 10000));
    }

    [Theory]
    [InlineData(0, "EPCS01")]
    [InlineData(240, "EPCS01,EPCS03")]
    [InlineData(-400, "EPCS01,EPCS04")]
    public void TimeCheck_AuditsTheServerClocksDifferenceFromNtp(int offsetSeconds, string audits)
    {
        var server = Serve();
        // The server's clock is moved by offsetSeconds; EPCS01 is expected in every case, EPCS03
        // at +240 s and EPCS04 at -400 s.
        server.RunCommand("clock " + offsetSeconds);
        using (new NtpResponder(Ntp))
            RunWith<TenantAwareJob<TimeCheckJob>>(TenantOf(server.Port));
        Assert.Equal(audits, Audits(server));
        // Column 3 of the first audit row is the measured difference in milliseconds, allowed 2 s
        // either way; for 240 that is 238000 to 242000.
        Assert.InRange(double.Parse(server.Data.Rows("audit").First()[3]), offsetSeconds * 1000 - 2000, offsetSeconds * 1000 + 2000);
    }

    [Fact]
    public void TimeCheck_WithNoTimeServerAnswering_TriesThreeTimes_ThenAuditsEPCS02()
    {
        var server = Serve();
        RunWith<TenantAwareJob<TimeCheckJob>>(TenantOf(server.Port));
        Assert.Equal("EPCS02", Audits(server));
        var lines = Lines(server.Port).ToArray();
        Assert.Equal(2, lines.Count(l => l.EndsWith(" of 3 failed, trying again.")));
        Assert.Contains(lines, l => l.EndsWith("Failed time check: No time servers could be contacted."));
    }

    [Fact]
    public void AppSettings_SaveEncryptsTheCodes_AndLoadDecryptsThem()
    {
        var tenant = TenantOf(9100);
        new AppSettingsService().Save(new AppSettings { Tenants = { tenant } });
        // The raw file must not show the access code, while Load must give back a tenant equal to
        // the one saved.
        Assert.DoesNotContain("EPCS1234", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json")));
        Assert.Equal(tenant, new AppSettingsService().Load().Tenants.Single());
    }

    [Fact]
    public void Tenants_WithWrongCodesOrNoServer_AreLogged_AndTheOtherTenantStillRuns()
    {
        var wrong = Serve();
        var down = Serve();
        down.Stop();
        var good = Serve();
        // Bad credentials, a stopped server and a working one together; each job runs through all
        // three tenants.
        var tenants = new[] { TenantOf(wrong.Port, "WRONG"), TenantOf(down.Port), TenantOf(good.Port) };
        using (new NtpResponder(Ntp))
        {
            RunWith<TenantAwareCertificateCheckJob>(tenants);
            RunWith<TenantAwareJob<TimeCheckJob>>(tenants);
        }
        Assert.Contains(Lines(wrong.Port), l => l.Contains("Not a valid ACCESS CODE/VERIFY CODE pair."));
        Assert.Contains(Lines(down.Port), l => l.Contains("BMXRPC Broker is not running"));
        Assert.Contains(Lines(down.Port), l => l.StartsWith(Constants.TimeCheck) && l.Contains("BMXRPC Broker is not running"));
        // The broker being down is not retried: no "trying again." line is logged for that tenant.
        Assert.DoesNotContain(Lines(down.Port), l => l.EndsWith("trying again."));
        Assert.Equal("R", Status(good, "1A2B"));
        Assert.Equal("EPCS01", Audits(good));
    }

    [Fact]
    public void MailManNotify_SendsBodySubjectAndGroupToMailMan()
    {
        var server = Serve();
        // The "^" in the body is expected to arrive as a line break.
        new MailManNotificationService(new BMXRemoteSession(new Proxy { Tenant = TenantOf(server.Port) })).Notify("Clock drift", "Line one^Line two");
        // From column 2 on, the mail row holds the group, the subject and the body.
        Assert.Equal(new[] { "EPCS CREDENTIALING", "Clock drift", "Line one\nLine two" }, server.Data.Rows("mail").Single().Skip(2));
    }

    [Fact]
    public void CheckSingle_PushesTheStatusFromTheCrl()
    {
        var server = Serve();
        var session = new BMXRemoteSession(new Proxy { Tenant = TenantOf(server.Port) });
        // Builds the check services by hand, outside the scheduler, and checks one certificate
        // against the served CRL.
        new CertificateCheckService(new CertificateStatusService(session), new Logger<JobTests>(), new RevocationCheckerFactory())
            .CheckSingle(new CertificateInfo { Serial = "8F3C", CrlEndpoints = { Crl + "ca.crl" } });
        Assert.Equal("R", Status(server, "8F3C"));
    }

    [Theory]
    [InlineData(Ntp)]
    [InlineData("::1")]
    public void NtpGetUtc_ReadsTheTimeServersClock(string address)
    {
        using (new NtpResponder(address))
            Assert.InRange(new NTPConnection(address).GetUtc(), DateTime.UtcNow.AddSeconds(-2), DateTime.UtcNow.AddSeconds(2));
    }
}
