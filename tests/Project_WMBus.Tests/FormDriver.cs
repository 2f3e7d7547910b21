using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Project_PELVOMEX_monitor;

namespace Project_WMBus.Tests
{
    /// <summary>
    /// Opens the program's MainForm as Program.Main does and drives it: reads its controls, calls
    /// the handlers that the designer wires to them, and pumps the message loop while waiting for
    /// the answers that the reader thread brings through Control.Invoke.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        private static bool started;
        public readonly MainForm Form;

        public FormDriver()
        {
            if (!started)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                started = true;
            }
            // Readings are shown in the thread's culture; the tests read them in the invariant one.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public string Log
        {
            get { return Form.tb_answer.Text; }
        }

        /// <summary>
        /// Calls a designer-wired handler, e.g. Press("Bt_pingClick").
        /// </summary>
        public void Press(string handler)
        {
            typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { Form, EventArgs.Empty });
        }

        /// <summary>
        /// Pumps messages until the condition holds; false after the timeout.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public bool WaitForLog(string text, int milliseconds = 10000)
        {
            return WaitFor(() => Log.Contains(text), milliseconds);
        }

        /// <summary>
        /// Chooses the stand-in's port, presses "Подключиться" and waits for the module's answer.
        /// </summary>
        public void Connect(StubModule stub)
        {
            Press("Bt_refresh_comsClick");
            Get<ComboBox>("cb_coms").SelectedItem = stub.PortName;
            Press("Bt_create_wmb_objClick");
            if (!WaitFor(() => Get<Panel>("pnl_connection_stick").BackColor == System.Drawing.Color.Green))
            {
                throw new TimeoutException("the module did not answer the ping:\n" + Log + "\n" + stub.Output);
            }
        }

        /// <summary>
        /// Selects the tab "Показания".
        /// </summary>
        public void ShowReadings()
        {
            Get<TabControl>("tc_main").SelectedTab = Get<TabPage>("tabPage3");
        }

        /// <summary>
        /// Sets the meter identifier fields of "Настройка" and presses the add button (with the
        /// key of the key field).
        /// </summary>
        public void AddMeter(string identifier)
        {
            Get<TextBox>("tb_ad1").Text = identifier.Substring(0, 4);
            Get<TextBox>("tb_ad2").Text = identifier.Substring(4, 8);
            Get<TextBox>("tb_ad3").Text = identifier.Substring(12, 2);
            Get<TextBox>("tb_ad4").Text = identifier.Substring(14, 2);
            Press("Bt_addmeterdevicewithkeyClick");
        }

        /// <summary>
        /// How often the text stands in the log.
        /// </summary>
        public int Count(string text)
        {
            int count = 0;
            for (int i = Log.IndexOf(text); i >= 0; i = Log.IndexOf(text, i + 1)) count++;
            return count;
        }

        /// <summary>
        /// Calls a handler that shows a MessageBox, closes the box and returns its text.
        /// </summary>
        public string PressExpectingMessage(string handler)
        {
            string text = null;
            var timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open != Form)
                    {
                        var field = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        text = field != null ? (string)field.GetValue(open) : open.Text;
                        open.Close();
                        timer.Stop();
                        return;
                    }
                }
            };
            timer.Start();
            Press(handler);
            timer.Dispose();
            return text;
        }

        public void Dispose()
        {
            Form.Close();
            Application.DoEvents();
            Form.Dispose();
        }
    }
}
