using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TCConfigII.Tests
{
    /// <summary>
    /// Searches run through stubs/lan: this PC is 10.77.0.1, the stand-in devices answer from
    /// 10.77.0.2 and 10.77.0.3. One class, since each Form1 binds UDP port 7001.
    /// </summary>
    public class Form1Tests
    {
        [Fact]
        public void GetBroadcastAddressCombinesAddressAndMaskOfOneFamily()
        {
            Assert.Equal("192.168.1.255", Form1.GetBroadcastAddress("192.168.1.20", "255.255.255.0"));
            Assert.Equal("10.77.255.255", Form1.GetBroadcastAddress("10.77.0.1", "255.255.0.0"));
            // An IPv4 address with an IPv6 mask is rejected.
            Assert.Throws<ArgumentException>(() => Form1.GetBroadcastAddress("10.77.0.1", "ffff:ffff::"));
        }

        [Fact]
        public void SearchListsEachDeviceThatAnswers()
        {
            Form1 form = new Form1();
            try
            {
                form.Show();
                // Waiting on the bound socket when the search starts: each takes one branch.
                Send("127.0.0.1", "TCPConv12345");
                Send("127.0.0.1", "OtherDev1234:Other");
                Send("127.0.0.1", "TCPConv");
                Send("127.0.0.1", "TWN12345");
                Send("10.77.0.1", "TCPConv12345:Self");

                // The search runs on the UI thread, so PerformClick returns only after the search
                // ends.
                form.button3.PerformClick();

                Assert.Equal(new[] { "- 127.0.0.1", "DeviceA 10.77.0.2", "DeviceB 10.77.0.3" },
                    DeviceList(form).Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
                Assert.True(form.button3.Enabled);
                Assert.Empty(Application.OpenForms.OfType<MsgFrm>());
            }
            finally
            {
                Close(form);
            }
        }

        [Fact]
        public void SearchEndsFiveSecondsAfterItStartsWhileDatagramsKeepComing()
        {
            Form1 form = new Form1();
            bool sending = true;
            Thread echoes = new Thread(() =>
            {
                // 30 sends 500 ms apart last 15 s, longer than the 10 s bound, so the search must
                // stop on elapsed time, not on silence.
                for (int i = 0; i < 30 && sending; i++)
                {
                    Send("127.0.0.1", "TWN12345");
                    Thread.Sleep(500);
                }
            });
            try
            {
                form.Show();
                echoes.Start();
                Stopwatch watch = Stopwatch.StartNew();
                form.button3.PerformClick();

                Assert.InRange(watch.Elapsed.TotalSeconds, 5, 10);
                Assert.True(form.button3.Enabled);
                Assert.Empty(Application.OpenForms.OfType<MsgFrm>());
            }
            finally
            {
                // This stops the sender first, so Join does not wait out its full 15 s.
                sending = false;
                echoes.Join();
                Close(form);
            }
        }

        [Fact]
        public void SelectedDeviceOpensItsPages()
        {
            Form1 form = new Form1();
            try
            {
                form.Show();
                Assert.False(form.ConnectBtn.Enabled);
                Assert.False(form.ConnectToPrinter_btn.Enabled);
                // A disabled button ignores PerformClick, so no link is set.
                form.ConnectBtn.PerformClick();
                form.ConnectToPrinter_btn.PerformClick();
                Assert.Null(form.IPAddressLINKcall);

                form.button3.PerformClick();
                DeviceList(form).Items.Cast<ListViewItem>().Single(i => i.Text == "DeviceB").Selected = true;

                Assert.True(form.ConnectBtn.Enabled);
                Assert.True(form.ConnectToPrinter_btn.Enabled);
                Assert.Equal("10.77.0.3", form.IPAddressLINK);
                ClickClosingMessage(form.ConnectBtn);
                Assert.Equal("http://10.77.0.3:81", form.IPAddressLINKcall);
                ClickClosingMessage(form.ConnectToPrinter_btn);
                Assert.Equal("http://10.77.0.3", form.IPAddressLINKcall);
            }
            finally
            {
                Close(form);
            }
        }

        private static ListView DeviceList(Form1 form)
        {
            return (ListView)form.Controls["DevDataList_listView"];
        }

        private static void Send(string from, string message)
        {
            // The client binds to the given address, so Form1 sees the datagram as coming from it.
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
            {
                byte[] data = Encoding.ASCII.GetBytes(message);
                client.Send(data, data.Length, new IPEndPoint(IPAddress.Parse("10.77.0.1"), 7001));
            }
        }

        /// <summary>
        /// Mono cannot open a URL here, so Form1 shows the error in a modal box; the timer closes it.
        /// </summary>
        private static void ClickClosingMessage(Button button)
        {
            // A Forms timer ticks in the message loop the modal box runs, so it fires while
            // PerformClick is blocked.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToList copies the forms first, since closing one changes OpenForms during
                    // the loop.
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
                        other.Close();
                };
                timer.Start();
                button.PerformClick();
            }
        }

        private static void Close(Form1 form)
        {
            // This frees UDP port 7001 for the next test's Form1.
            form.listener.Close();
            form.Close();
        }
    }
}
