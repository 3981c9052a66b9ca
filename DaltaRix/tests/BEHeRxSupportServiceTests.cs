/*
 * DaltaRix's jobs as the EHR host runs them: the host session stand-in, set to a site, user,
 * patient and visit, talks to the RPMS stand-in server. The host is 005's test host (tests/Host.cs,
 * linked); every test runs on its UI thread, since 005's Context binds the session to it. The
 * windows open under xvfb; a timer answers each one and closes it, taking the message boxes' text
 * and the HTML that DetailHTML hands to its browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DaltaRix.Views;
using FENLEVEL.VC.Common.Tests;
using Xunit;

namespace DaltaRix.Tests
{
    public class BEHeRxSupportServiceTests
    {
        private const string Sent = "A request for Medication History has been sent.";

        public BEHeRxSupportServiceTests()
        {
            Host.Ui(() => SetContext("101", "5001", "2"));
        }

        /// <summary>The host's selection, with the signed-on user that 005's test host leaves as it is.</summary>
        private static void SetContext(string dfn, string visit, string duz)
        {
            Host.Session.SetUser(duz);
            Host.Select(dfn, visit);
        }

        private static string Response => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "medhistory-response.xml"));

        private List<string[]> Requests => Host.Server.Data.Rows("apsp-mhreq").ToList();

        [Fact]
        public void RequestMedHistory_OkSendsRequestBuiltFromContext()
        {
            int before = Requests.Count;
            DateTime start = default(DateTime), end = default(DateTime);
            var said = Run(() => Assert.True(new BEHeRxSupportService().RequestMedHistory("101", "2")), form =>
            {
                start = ((DateTimePicker)form.Controls.Find("dtpStart", true)[0]).Value;
                end = ((DateTimePicker)form.Controls.Find("dtpEnd", true)[0]).Value;
                ((Button)form.Controls.Find("btnOk", true)[0]).PerformClick();
            });

            Assert.Equal(DateTime.Today.AddDays(-180), start.Date);
            Assert.Equal(DateTime.Today, end.Date);
            Assert.Equal(new[] { Sent }, said);
            Assert.Equal(before + 1, Requests.Count);
            var request = Requests.Last();
            Assert.Equal(new[] { "101", "2" }, request.Skip(1).Take(2));
            foreach (var value in new[] { "<LastName>DEMO</LastName>", "<FirstName>PATIENT</FirstName>", "<AddressLine1>100 MAIN STREET</AddressLine1>",
                "<StateProvince>MO</StateProvince>", "<CardholderID>ABC123456</CardholderID>", "<NPI>1234567893</NPI>",
                "<LastName>PROVIDER</LastName>", "<BusinessName>DEMO INDIAN HOSPITAL</BusinessName>", "<Number>8165550199</Number>" })
                Assert.Contains(value, request[5]);
        }

        [Theory]
        [InlineData("101", "btnCancel", null)]
        [InlineData("102", "btnOk", "The following error occurred during the request:\r\n\r\nMed history consent is not on file for patient 102.")]
        public void RequestMedHistory_CancelOrRefusalStoresNothing(string patient, string button, string message)
        {
            int before = Requests.Count;
            var said = Run(() => new BEHeRxSupportService().RequestMedHistory(patient, "2"),
                form => ((Button)form.Controls.Find(button, true)[0]).PerformClick());

            Assert.Equal(message == null ? new string[0] : new[] { message }, said);
            Assert.Equal(before, Requests.Count);
        }

        [Fact]
        public void DisplayMedHistory_CompleteShowsFullHistoryHtml()
        {
            string html = null;
            Run(() => Assert.True(new BEHeRxSupportService().DisplayMedHistory(7, Response)), form => html = Html(form));

            Assert.Contains("DEMO, PATIENT", html);
            Assert.Matches(@"<td>\d+ years</td>", html);
            Assert.Contains("LISINOPRIL 10 MG TABLET", html);
            Assert.Contains("METFORMIN 500 MG TABLET", html);
        }

        [Fact]
        public void DisplayMedHistory_SummaryOpensListWindow()
        {
            Form shown = null;
            Run(() => new BEHeRxSupportService().DisplayMedHistory(7, Response, Constants.ReportType.Summary), form => shown = form);

            var items = Assert.IsType<SSMedHistoryDisplay>(shown).Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
            Assert.Equal(new[] { "LISINOPRIL 10 MG TABLET - Qty 30, 30 days, last filled 11/02/2026, MAIN STREET PHARMACY",
                "METFORMIN 500 MG TABLET - Qty 60, 30 days, last filled 10/15/2026" }, items);
        }

        [Fact]
        public void ConsentAndDifferencesFlags_AnswerFromServer()
        {
            Host.Ui(() =>
            {
                var service = new BEHeRxSupportService();
                Assert.True(service.IsConsentAvailable("101"));
                Assert.False(service.IsConsentAvailable("102"));
                Assert.True(service.HasEligPatientDifferences(1));
            });
        }

        /// <summary>Access through the user's own level (DUZ 2), else the visit provider's (visit 5001: DUZ 2), else none.</summary>
        [Theory]
        [InlineData("102", "5003", "2", true)]
        [InlineData("101", "5001", "3", true)]
        [InlineData("102", "5003", "3", false)]
        public void HasMedHistoryAccess_UserOrVisitProviderLevel(string dfn, string visit, string duz, bool access)
        {
            Host.Ui(() =>
            {
                SetContext(dfn, visit, duz);
                Assert.Equal(access, new BEHeRxSupportService().HasMedHistoryAccess());
            });
        }

        [Fact]
        public void DisplayEligPatientDifferences_MarksChangedValues()
        {
            var captions = new List<string>();
            Run(() => new BEHeRxSupportService().DisplayEligPatientDifferences(1), form => captions.Add(form.Text));
            Assert.Equal(new[] { "Differences" }, captions);

            // Mono's browser keeps no DocumentText: the same XML and stylesheet through DetailHTML's file mode.
            string one = Differences(1), two = Differences(2);
            Assert.Equal("Last Name|DEMO|DEMOS|Different", Row(one, "Last Name"));
            Assert.Equal("Address|100 MAIN STREET|22 ELM STREET|Different", Row(one, "Address"));
            Assert.Equal("First Name|PATIENT|PATIENT|", Row(one, "First Name"));
            Assert.Contains("ABC HEALTH PLAN", one);

            // A 271 with two subscriber transactions: a table for each, both against the one 270.
            Assert.Equal(2, Regex.Matches(two, "<h3>Subscriber").Count);
            Assert.Equal("Date of Birth|19850314|19850413|Different", Row(two.Substring(two.LastIndexOf("<h3>")), "Date of Birth"));

            // The same 271 with group and transaction control numbers of 256 and up and group and header times in HHMMSS.
            var elig = Host.Server.Data.Find("apsp-elig", "1");
            Host.Server.Data.Set("apsp-elig", "4", elig[1], elig[2], elig[3].Replace("*1201*1*X*", "*120130*256*X*")
                .Replace("*20261201*1201~", "*20261201*120130~").Replace("*0001*", "*0256*").Replace("SE*17*0001~GE*1*1~", "SE*17*0256~GE*1*256~"));
            Assert.Equal(one, Differences(4));
        }

        private string Differences(int reqIen)
        {
            string html = null;
            Run(() => DetailHTML.Execute("Differences", new BEHeRxSupportService().CreatePatDemoDifferencesXML(reqIen), Constants.Files.XSLSUBSCRIBER, Constants.GenerateHTMLType.File),
                form => html = Html(form));
            return html;
        }

        [Fact]
        public void DisplayEligPatientDifferences_WithoutResponseSaysInsufficientData()
        {
            var said = Run(() => new BEHeRxSupportService().DisplayEligPatientDifferences(3));

            Assert.Equal(new[] { "There is insufficient data to create report.\r\n\r\nPlease contact your support team." }, said);
        }

        /// <summary>
        /// Runs the action while a timer hands each window it opens once to answer (a message box:
        /// its text is kept) and then closes it. Returns the message boxes' texts.
        /// </summary>
        private List<string> Run(Action action, Action<Form> answer = null)
        {
            var said = new List<string>();
            var seen = new HashSet<Form>();
            Host.Ui(() =>
            {
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (var form in Application.OpenForms.Cast<Form>().Where(seen.Add).ToList())
                        {
                            var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            if (text != null)
                            {
                                said.Add((string)text.GetValue(form));
                                form.Close();
                                continue;
                            }
                            // Answered after this tick, so the timer goes on to the windows it opens.
                            form.BeginInvoke(new Action(() =>
                            {
                                answer?.Invoke(form);
                                form.Close();
                            }));
                        }
                    };
                    timer.Start();
                    action();
                }
            });
            return said;
        }

        /// <summary>The HTML a DetailHTML window in file mode shows: its temporary file.</summary>
        private static string Html(Form form)
        {
            return File.ReadAllText((string)typeof(DetailHTML).GetField("_tmpPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
        }

        /// <summary>A table row's cells joined by '|', found by its first cell.</summary>
        private static string Row(string html, string label)
        {
            var row = Regex.Match(html, @"<tr[^>]*>\s*<td>" + label + @"</td>.*?</tr>", RegexOptions.Singleline).Value;
            return string.Join("|", Regex.Matches(row, @"<td>(.*?)</td>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
        }
    }
}
