/* Test host (linked into 003's and 004's tests too): the RPMS stand-in in-process on a free port, the session pointed at it, the host's context and services set, and a driver for the dialogs the code opens. */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CIA_CSS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENLEVEL.VC.Common.Tests
{
    public static class Host
    {
        public static readonly RpmsServer.Server Server;
        public static readonly CSS_SessionClass Session;
        /// <summary>Errors the UI thread's message loop caught (e.g. from a posted callback).</summary>
        public static readonly List<Exception> UiErrors = new List<Exception>();
        private static SynchronizationContext _ui;

        static Host()
        {
            // The host's UI thread: plug-in code runs there, as in the EHR.
            var ready = new ManualResetEvent(false);
            SynchronizationContext ui = null;   // not the static field: this type is still initializing
            var thread = new Thread(() =>
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (s, e) => { lock (UiErrors) UiErrors.Add(e.Exception); };
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ui = SynchronizationContext.Current;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            _ui = ui;
            // Under Mono the WPF-bound MessageService can't load. Touching it once makes Mono mark
            // it failed, so methods that name it only on an error path (RpcClient's background
            // loop, DesignModeTracker's handler) still compile; that error path itself throws. It is
            // touched in a method of its own: once a test has marked it failed, naming it fails that method.
            try { TouchMessageService(); }
            catch (Exception) { }

            var data = Path.GetTempFileName();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.txt"), data, true);
            Server = new RpmsServer.Server(data) { Log = TextWriter.Null };
            Server.Start(0);
            Environment.SetEnvironmentVariable("RPMS_SERVER", "127.0.0.1:" + Server.Port);
            Environment.SetEnvironmentVariable("RPMS_SIGNON", "CIAV;EHR1234;EHR1234!");
            Session = (CSS_SessionClass)new CSS_ServerClass().Session;
            Session.SetSite("8001");
            Select("101", "5001");
            Session.RegisterObject(new vcPrint.vcPrintXClass());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void TouchMessageService() =>
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Service.Message.MessageService).TypeHandle);

        /// <summary>Runs the action on the host's UI thread and waits; its exception is rethrown here.</summary>
        public static void Ui(Action action)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            _ui.Send(_ =>
            {
                try { action(); }
                catch (Exception ex) { error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex); }
            }, null);
            error?.Throw();
        }

        public static T Ui<T>(Func<T> func)
        {
            var result = default(T);
            Ui(() => { result = func(); });
            return result;
        }

        public static void Select(string dfn, string visit)
        {
            Session.SetPatient(dfn);
            Session.SetEncounter(visit);
        }

        /// <summary>Pumps WinForms messages until done() or 10 s.</summary>
        public static bool WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        public class Shown
        {
            public string Title;
            public string Text;
            public System.Drawing.Rectangle Bounds;
        }

        /// <summary>
        /// Runs action while a timer answers each window it opens with answer's result. Returns
        /// what each window showed (title, all its text, list rows), in order. With SHOTS set to a
        /// folder, a screenshot (imagemagick's import) is saved there for each.
        /// </summary>
        public static List<Shown> Answer(Action action, Func<Form, DialogResult> answer)
        {
            var seen = new List<Form>();
            var shown = new List<Shown>();
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Except(before).Except(seen).Where(f => f.Visible).ToList())
                {
                    seen.Add(form);
                    shown.Add(new Shown { Title = form.Text, Text = AllText(form), Bounds = form.Bounds });
                    var shots = Environment.GetEnvironmentVariable("SHOTS");
                    if (shots != null)
                        System.Diagnostics.Process.Start("import", $"-window root {shots}/{form.GetType().Name}-{DateTime.Now.Ticks}.png").WaitForExit();
                    form.DialogResult = answer(form);
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                action();
                WaitFor(() => Application.OpenForms.Cast<Form>().Except(before).All(f => !f.Visible));
            }
            finally
            {
                timer.Stop();
            }
            return shown;
        }

        /// <summary>A control's text, its list rows and its children's; a message box's text is a field of its form.</summary>
        private static string AllText(Control control) =>
            control.Text + "\n" +
            string.Join("\n", control.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(control))) + "\n" +
            (control is ListView list ? string.Join("\n", list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text)))) : "") +
            string.Join("\n", control.Controls.Cast<Control>().Select(AllText));
    }
}
