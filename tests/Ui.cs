using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace AmazonWorkMailBackupWizard.Tests
{
    // Starts the program through its own Main on a thread of its own and works its window
    // as a user would: every step runs on the window's thread.
    public class Ui : IDisposable
    {
        public readonly Form1 Form;
        private readonly Thread thread;

        public Ui()
        {
            thread = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Form = WaitFor(() => Application.OpenForms.OfType<Form1>().FirstOrDefault());
        }

        // Starts the program and closes the evaluation dialog its licence check opens.
        public static Ui PastEvaluation()
        {
            Ui ui = new Ui();
            ui.Close(ui.Dialog("EvaluationsDlg"));
            return ui;
        }

        public static T WaitFor<T>(Func<T> find)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); watch.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(100))
            {
                try
                {
                    T found = find();
                    if (!Equals(found, default(T)))
                    {
                        return found;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The window's thread changed the list of open forms meanwhile.
                }
            }
            throw new TimeoutException();
        }

        public static object Get(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        public T Control<T>(string name)
        {
            return (T)Get(Form, name);
        }

        // A string of the program's own resources.
        public string Text(string key)
        {
            return ((System.Resources.ResourceManager)Get(Form, "rmh")).GetString(key);
        }

        public T Do<T>(Func<T> step)
        {
            return (T)Form.Invoke(step);
        }

        // Clicks without waiting, since a click may open a modal dialog.
        public void Click(string name)
        {
            object item = Get(Form, name);
            Form.BeginInvoke(new Action(() => item.GetType().GetMethod("PerformClick").Invoke(item, null)));
        }

        public Form Dialog(string typeName)
        {
            return WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName));
        }

        public void Close(Form dialog)
        {
            Do(() => { dialog.Close(); return true; });
            // Until its modal loop has ended: a click meanwhile would run in that loop, and
            // File > Exit's quit message would end that loop in place of the program's.
            WaitFor(() => !dialog.Modal);
        }

        // Reads and closes the message box the program shows.
        public string Message()
        {
            Form box = Dialog("MessageBoxForm");
            string text = (string)Get(box, "msgbox_text");
            Close(box);
            return text;
        }

        public void Dispose()
        {
            // The CPU meter's timer outlives the window: stopped first, so that no tick waits on
            // a closed one.
            using (ManualResetEvent stopped = new ManualResetEvent(false))
            {
                ((System.Threading.Timer)Get(Form, "cpuTimer")).Dispose(stopped);
                stopped.WaitOne();
            }
            // File > Exit, which closes any dialog a failed test left open too.
            Click("exitMenuItem");
            if (!thread.Join(TimeSpan.FromSeconds(10)))
            {
                throw new TimeoutException("File > Exit did not end the program.");
            }
        }
    }

    // The EWS stand-in with the sample store, on a free port of this machine.
    public class EwsServer : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly string Store = Path.Combine(Root, "stubs/store");
        public readonly int Port;
        private readonly Process process;

        public EwsServer()
        {
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("python3", string.Format("stubs/ews_server.py stubs/store {0} secret", Port)) { WorkingDirectory = Root, UseShellExecute = false });
            Ui.WaitFor(() =>
            {
                try
                {
                    new TcpClient("localhost", Port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        public void Dispose()
        {
            process.Kill();
        }
    }
}
