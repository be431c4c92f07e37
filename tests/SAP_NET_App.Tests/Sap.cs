using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SAP_NET_App.Tests
{
    // The tests' own SAP system: a fresh copy of the stand-in's sample data, and the program's
    // forms driven through their own handlers
    static class Sap
    {
        public static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static void Reset()
        {
            // Every later path is relative, so the working directory must point at the output
            // folder first.
            Environment.CurrentDirectory = Dir;
            foreach (string folder in new[] { "sapdata", "out" })
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            if (Directory.Exists("di")) Directory.Delete("di", true);
            Directory.CreateDirectory("di/DatabaseDownloads");
            // File.Copy does not overwrite, so the old di folder has to be deleted before this
            // copy.
            File.Copy("di_sample/DownloadItems.xml", "di/DownloadItems.xml");
            Directory.CreateDirectory("sapdata");
            // Only the top-level files of sapdata_sample are copied. Subfolders are not.
            foreach (string file in Directory.GetFiles("sapdata_sample"))
                File.Copy(file, Path.Combine("sapdata", Path.GetFileName(file)));
        }

        public static JArray Table(string name)
        {
            // This resolves from Dir, so it works even if the current directory has changed. A
            // missing table file throws.
            return JArray.Parse(File.ReadAllText(Path.Combine(Dir, "sapdata", name + ".json")));
        }

        public static JArray Output(string file)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(Dir, "out", "TEST", file + ".json")));
        }

        public static T Field<T>(object form, string name)
        {
            // A missing field gives a NullReferenceException. A field of another type gives an
            // InvalidCastException.
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception so tests can assert on its message.
                throw e.InnerException;
            }
        }

        public static void Click(object form, string handler)
        {
            // The sender is always null, so handlers that read it cannot be driven this way.
            Call(form, handler, null, EventArgs.Empty);
        }

        // Runs the action and answers the message box it shows with the button; returns the message
        public static string Answer(string button, Action action)
        {
            string text = null;
            // A WinForms timer ticks on the UI thread, so it still fires while the box's modal
            // loop is running.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                // With no box open yet, polling continues. If no box ever appears, the returned
                // text stays null.
                if (box == null) return;
                timer.Stop();
                // The message is one of the box's string fields, so tests match it with Contains.
                text = string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
                // Ampersands are stripped because they mark mnemonics. First throws if no button
                // has this text.
                All(box).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            };
            timer.Start();
            action();
            // Stopped here so that a later box is not answered by this call.
            timer.Stop();
            return text;
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        // Pumps the form's messages until the condition holds
        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                // Pumping lets the worker's completion, which is marshalled to this thread, run.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static void WaitForWorker(object form, string worker)
        {
            BackgroundWorker bw = Field<BackgroundWorker>(form, worker);
            WaitFor(() => !bw.IsBusy);
            // One more pump, so that anything the completion posted is processed before the test
            // reads the form.
            Application.DoEvents();
        }
    }
}
