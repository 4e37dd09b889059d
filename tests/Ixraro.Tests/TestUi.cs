/*
 * Test helpers: one UI thread for all WinForms work, answers to the message boxes and dialogs the
 * program opens, the blog service stand-in on a free loopback port, and Ixraro's main window
 * started in a fresh application-data folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ixraro.Tests
{
    /// <summary>
    /// Runs all WinForms work for the tests on one dedicated UI thread, records and answers the
    /// message boxes that appear there, and hands other modal dialogs to a one-shot handler.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Hidden control created on the UI thread; its Invoke is how every other thread gets work
        /// run there.
        /// </summary>
        static Control Host;

        /// <summary>Texts of the message boxes shown, in order.</summary>
        public static List<string> Messages = new List<string>();
        /// <summary>Picks the button that answers a message box, by its text.</summary>
        public static Func<string, DialogResult> Reply = text => DialogResult.OK;
        /// <summary>Handles the next other modal dialog once (fills it and closes it).</summary>
        public static Action<Form> OnDialog;

        /// <summary>
        /// Starts the UI thread and blocks until its host control exists, so Run can be used as
        /// soon as the class is first touched.
        /// </summary>
        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control host = null;
            Thread thread = new Thread(() =>
            {
                // CreateControl forces the window handle to exist on this thread, which Invoke
                // needs before it can marshal calls here.
                host = new Control();
                host.CreateControl();
                // A WinForms timer ticks on the UI thread every 50 ms, including while a modal
                // dialog runs its own loop, so boxes opened during a click still get answered.
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();
                answerer.Interval = 50;
                answerer.Tick += Answer;
                answerer.Start();
                ready.Set();
                // A message loop with no form; it processes the Invoke requests and timer ticks
                // until the process ends.
                Application.Run();
            });
            // Background, so the loop does not keep the test process alive; STA is required for
            // WinForms and its dialogs.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Host = host;
        }

        public static void Run(Action action)
        {
            // Invoke waits until the action has finished on the UI thread, and an exception thrown
            // there is rethrown to the caller.
            Host.Invoke(action);
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            // The closure stores the value on the UI thread, and Invoke has returned by the time
            // it is read.
            Host.Invoke(new Action(() => result = func()));
            return result;
        }

        /// <summary>Lets the UI thread work until the condition holds (at most 20 s).</summary>
        public static void WaitFor(Func<bool> condition)
        {
            // The condition is checked on the UI thread, and the thread is left free between
            // checks: 200 tries with 100 ms sleeps give the 20 s limit. The final assert makes a
            // timeout fail the test.
            for (int i = 0; i < 200 && !Run(condition); i++) Thread.Sleep(100);
            Xunit.Assert.True(Run(condition));
        }

        /// <summary>
        /// Handles at most one form per tick, then returns; the next box or dialog is taken on a
        /// later tick.
        /// </summary>
        static void Answer(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    // Joins every non-public string field of the framework's message box form, so
                    // Shown can match its text.
                    string text = String.Join("\n", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)));
                    Messages.Add(text);
                    // An answer the box doesn't offer becomes its Cancel, No or OK button.
                    string buttons = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .First(f => f.FieldType == typeof(MessageBoxButtons)).GetValue(form).ToString();
                    // Example: Reply gives Yes for an OKCancel box, so the fallback picks Cancel
                    // and the method invoked is CancelClick; OK maps to OkClick.
                    string answer = Reply(text).ToString();
                    if (!buttons.Contains(answer))
                        answer = new[] { "Cancel", "No", "OK" }.First(b => buttons.Contains(b));
                    string click = answer.Replace("OK", "Ok") + "Click";
                    form.GetType().GetMethod(click, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                    return;
                }
                // Message boxes are matched first by type name, so OnDialog only ever receives
                // other modal forms that are visible.
                if (form.Modal && form.Visible && OnDialog != null)
                {
                    // OnDialog is cleared before the call, so the handler runs once and can set a
                    // new OnDialog for the dialog that follows.
                    Action<Form> handler = OnDialog;
                    OnDialog = null;
                    handler(form);
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a field by name, public or not; a name that does not exist ends in a
        /// NullReferenceException.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void Click(object owner, string button)
        {
            Run(() => Field<Button>(owner, button).PerformClick());
        }

        /// <summary>
        /// Substring match against every box recorded since the last Messages.Clear.
        /// </summary>
        public static bool Shown(string message)
        {
            return Messages.Any(m => m.Contains(message));
        }
    }

    /// <summary>
    /// The blog service stand-in with its sample data, and Ixraro's main window on a fresh
    /// application-data folder, pointed at the service through Blox.ServiceUrl.
    /// </summary>
    public class IxraroSession : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries' folder to the folder that holds Ixraro.slnx;
        /// the service script's path is relative to it.
        /// </summary>
        public static string Root = FindRoot();
        public string Url;
        /// <summary>
        /// A new folder per session, named with a hyphen-free GUID, so no data carries over between
        /// tests.
        /// </summary>
        public string DataDir = Path.Combine(Path.GetTempPath(), "ixraro-" + Guid.NewGuid().ToString("N"));
        public IxraroMainForm Form;
        Process Service;

        public IxraroSession()
        {
            Directory.CreateDirectory(DataDir);
            // XDG_DATA_HOME points at the session folder, so data folders that resolve through it
            // land there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
            StartService();
            // Messages and Reply are static and shared across sessions; tests reset them here,
            // which works only because parallel runs are disabled.
            Ui.Messages.Clear();
            Ui.Reply = text => DialogResult.OK;
            Start();
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Ixraro.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public void StartService(string data = "stubs/bloxservice/sample.json")
        {
            // Binding to port 0 lets the OS pick a free loopback port, and the listener is stopped
            // to free it for the service.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ProcessStartInfo info = new ProcessStartInfo("python3", "stubs/bloxservice/bloxservice.py " + port + " \"" + data + "\"");
            info.WorkingDirectory = Root;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            Service = Process.Start(info);
            // Standard error is drained in the background, so a full pipe cannot stall the
            // service.
            Service.BeginErrorReadLine();
            // Blocks until the service prints its first line of output, before the URL is
            // published to the program.
            Service.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port;
            Blox.ServiceUrl = Url;
        }

        public void StopService()
        {
            // Kills the service only if it is still running, then waits so the port and process
            // are gone before the next test.
            if (!Service.HasExited) Service.Kill();
            Service.WaitForExit();
        }

        /// <summary>Opens the main window as Program.Main does.</summary>
        public void Start()
        {
            Form = Ui.Run(() =>
            {
                IxraroMainForm form = new IxraroMainForm();
                FormManager.FormLocationHandler.HandleFormForApp("IxraroTests", "MainForm", form);
                form.Show();
                return form;
            });
        }

        public void Close()
        {
            Ui.Run(() => Form.Close());
        }

        /// <summary>Fills the login fields and clicks the login button.</summary>
        public void Login(string user = "jan", string password = "tajne", bool autoRefresh = true)
        {
            Ui.Run(() =>
            {
                Ui.Field<ComboBox>(Form, "UserCombo").Text = user;
                Ui.Field<TextBox>(Form, "PasswordBox").Text = password;
                Ui.Field<CheckBox>(Form, "AutoRefreshCheck").Checked = autoRefresh;
            });
            Ui.Click(Form, "LoginButton");
        }

        public TreeView Tree
        {
            get { return Ui.Field<TreeView>(Form, "BlogTree"); }
        }

        /// <summary>The tree node whose path of texts (from the root) ends with the given texts.</summary>
        public TreeNode Node(params string[] path)
        {
            // Because the match uses EndsWith, Node("Post") also matches a node with the text "My
            // Post". The first match in depth-first order is returned, or null if none.
            return Ui.Run(() => All(Tree.Nodes).FirstOrDefault(n => n.FullPath.EndsWith(String.Join(Tree.PathSeparator, path))));
        }

        public int Count(string text)
        {
            return Ui.Run(() => All(Tree.Nodes).Count(n => n.Text == text));
        }

        /// <summary>
        /// Yields the nodes in preorder, parents before their children, at every depth.
        /// </summary>
        static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes)) yield return child;
            }
        }

        public void Select(TreeNode node)
        {
            Ui.Run(() => Tree.SelectedNode = node);
        }

        public Control Panel
        {
            // The first control in the right half of MainSplit, or null if that half is empty.
            get { return Ui.Run(() => Ui.Field<SplitContainer>(Form, "MainSplit").Panel2.Controls.Cast<Control>().FirstOrDefault()); }
        }

        public string Get(string path)
        {
            // Queries the service directly over HTTP and decodes the reply as UTF-8, so tests can
            // check what the program sent.
            using (WebClient client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                return client.DownloadString(Url + path);
            }
        }

        public void Dispose()
        {
            // A test may already have closed the window, so Close is called only if the form is
            // not yet disposed.
            if (Ui.Run(() => !Form.IsDisposed)) Close();
            StopService();
        }
    }
}
