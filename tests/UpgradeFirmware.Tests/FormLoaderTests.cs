using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using usb_loader_host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UpgradeFirmware.Tests
{
    /// <summary>
    /// Each test shows a FormLoader as Program does, finding the charger stand-in through the
    /// port; message boxes are closed as they come and their texts kept.
    /// </summary>
    public class FormLoaderTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly FormLoader form = new FormLoader();
        private readonly List<string> messages = new List<string>();
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();

        public FormLoaderTests()
        {
            closer.Interval = 50;
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
            form.Show();
            Assert.True(Pump(() => Field<Label>("lb_verson").Text.StartsWith("file length:")));
        }

        public void Dispose()
        {
            closer.Dispose();
            form.Dispose();
        }

        private static bool Pump(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return done();
        }

        private T Field<T>(string name)
        {
            return (T)typeof(FormLoader).GetField(name, Private).GetValue(form);
        }

        private void SetField(string name, object value)
        {
            FieldInfo field = typeof(FormLoader).GetField(name, Private);
            field.SetValue(form, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
        }

        private object Call(string name, params object[] args)
        {
            return typeof(FormLoader).GetMethod(name, Private).Invoke(form, args);
        }

        private void Load(string hex)
        {
            SetField("BinBuffer", Call("ConvertToBin", hex));
        }

        private static string Hex(int address, byte[] data)
        {
            StringBuilder hex = new StringBuilder(string.Format(":02000004{0:X4}00\r\n", address >> 16));
            for (int i = 0; i < data.Length; i += 16)
            {
                int count = Math.Min(16, data.Length - i);
                hex.AppendFormat(":{0:X2}{1:X4}00", count, (address + i) & 0xFFFF);
                hex.Append(BitConverter.ToString(data, i, count).Replace("-", "")).Append("00\r\n");
            }
            return hex.Append(":00000001FF\r\n").ToString();
        }

        private bool BootVersionShown()
        {
            return Pump(() => Field<Label>("lb_verson").Text == "Boot Version:1.3");
        }

        [Fact]
        public void StartConvertsTheEmbeddedFirmwareAndFindsTheCharger()
        {
            Assert.Equal("file length:2048", Field<Label>("lb_verson").Text);
            Assert.Equal("My Charger was found", Field<TextBox>("textBox1").Text);
            Assert.True(BootVersionShown());
        }

        [Fact]
        public void LoadFirmwarePlacesBytesFromTheApplicationAddressAndRoundsTheLength()
        {
            Load(Hex(0x08004000, new byte[] { 0x11, 0x22 }) + Hex(0x08004FFE, new byte[] { 0x33, 0x44 }));
            byte[] image = Field<byte[]>("BinBuffer");
            Assert.Equal(new byte[] { 0x11, 0x22, 0xFF }, image.Take(3));
            Assert.Equal(new byte[] { 0xFF, 0x33, 0x44, 0xFF }, image.Skip(0xFFD).Take(4));
            Assert.Equal(512 * 1024 - 4, image.Count(b => b == 0xFF));
            Assert.Equal(6144, Field<int>("max_add"));
            Assert.Equal("file length:6144", Field<Label>("lb_verson").Text);
            Assert.True(Field<bool>("FileLoaded"));
        }

        [Fact]
        public void UpdateSendsTheWholeImageUntilTheChargerAcceptsIt()
        {
            byte[] firmware = new byte[5000];
            new Random(7).NextBytes(firmware);
            Load(Hex(0x08004000, firmware));
            Assert.True(BootVersionShown());
            Call("DownLoad_Click", null, EventArgs.Empty);
            Assert.True(Pump(() => messages.Count > 0, 60));
            Assert.Equal(new[] { "Upgrade Complete" }, messages);
            Assert.Equal(100, Field<ProgressBar>("progressBar1").Value);
            Assert.Equal("finsh", Field<object>("updataStep").ToString());
        }

        [Fact]
        public void TheChargerLeavingForItsApplicationIsShownAsRemoved()
        {
            Assert.True(BootVersionShown());
            Call("outExecutApp");
            Assert.True(Pump(() => Field<TextBox>("textBox1").Text == "My device was removed"));
            Assert.False(Field<bool>("DeviceFounded"));
            Assert.Equal("", Field<Label>("lb_verson").Text);
        }

        [Fact]
        public void LoadFirmwareRefusesFilesThatCannotBeFlashed()
        {
            string[] refused = { "not a hex file", Hex(0x08003FF0, new byte[] { 1 }), Hex(0x08004000 + 503808, new byte[] { 1 }), Hex(0x08004000 + 512 * 1024, new byte[] { 1 }) };
            foreach (string hex in refused)
            {
                SetField("FileLoaded", true);
                Load(hex);
                Assert.False(Field<bool>("FileLoaded"));
            }
            Assert.Equal(new[] { "Err hex", "Not STM32 Hex File", "hex length Err!", "hex length Err!" }, messages);
        }

        [Fact]
        public void RefusedRepliesStopTheUpdate()
        {
            Assert.True(BootVersionShown());
            Refused("get_information", new byte[] { 0, 0, 12, 0x55, 0x55, 0x55 }, null);
            Refused("get_information", new byte[] { 0, 0, 13, 0x55, 0x55, 0x54 }, null);
            Refused("start_vector", new byte[] { 0, 2, 0, 0, 8, 0, 8, 0, 0 }, "start vector err2");
            Refused("get_result", new byte[] { 0, 4, 0 }, "get result err2-2");
            Refused("get_result", new byte[] { 0, 5, 1 }, "get result err2-1");
        }

        /// <summary>
        /// Hands timer1 the reply to the request as if the charger had sent it; the outgoing
        /// report is made to match the reply's first eight bytes, so only the rest can refuse it.
        /// </summary>
        private void Refused(string request, byte[] reply, string message)
        {
            Array.Copy(reply, Field<byte[]>("outPacket"), Math.Min(8, reply.Length));
            byte[] inPacket = Field<byte[]>("inPacket");
            Array.Clear(inPacket, 0, inPacket.Length);
            reply.CopyTo(inPacket, 0);
            SetField("request", request);
            SetField("waitAck", true);
            SetField("dataReceived", true);
            SetField("start_update", 300);
            Field<System.Windows.Forms.Timer>("timer1").Enabled = true;
            Field<Button>("DownLoad").Text = "Wait...";
            messages.Clear();
            Call("timer1_Tick", null, EventArgs.Empty);
            Assert.False(Field<System.Windows.Forms.Timer>("timer1").Enabled);
            Assert.Equal("Update", Field<Button>("DownLoad").Text);
            Assert.Equal(message == null ? new string[0] : new[] { message }, messages);
        }
    }
}
