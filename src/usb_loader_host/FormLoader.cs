/*
 * Loads Intel HEX firmware into a flat byte image and sends it to a USB HID device in 65-byte
 * packets, whose byte 1 carries a command code. The codes are 0 for information, 1 for start, 2
 * for block start, 3 for data, 4 for result and 5 for execute. The usb receive handler copies each
 * reply into inPacket and raises dataReceived. timer1_Tick consumes that flag to walk updataStep
 * through information, start, code and result, while timer2_Tick uses the same flag to read the
 * boot version once the device arrives. A transfer begins only after UFirmware resets the shared
 * state and enables timer1.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using UsbLibrary;

namespace usb_loader_host {
    public partial class FormLoader : Form {
        /// <summary>
        /// The library port raises the arrival, removal, receive and send events that drive this
        /// form.
        /// </summary>
        UsbLibrary.UsbHidPort usb;

        /// <summary>
        /// ConvertToBin sets this to true only when a parse succeeds, and btn_boot_Click also sets
        /// it; UFirmware will not start without it.
        /// </summary>
        bool FileLoaded = false;
        bool DeviceFounded = false;
        /// <summary>
        /// The receive handler sets this flag, and the timer handlers clear it when they read
        /// inPacket.
        /// </summary>
        bool dataReceived = false;
        /// <summary>
        /// This counts timer2 ticks, up to 100 before the information request goes out; the value
        /// 200 marks that the request has been sent.
        /// </summary>
        int getinfo = 0;

        /// <summary>
        /// ConvertToBin replaces this array with its own 512 KB image.
        /// </summary>
        byte[] BinBuffer = new byte[64 * 1024];
        /// <summary>
        /// Byte 0 is written as 0 before every send, byte 1 holds the command code, and bytes 2 to
        /// 64 hold the arguments or payload.
        /// </summary>
        byte[] outPacket = new byte[65];
        byte[] inPacket = new byte[65];
        byte[] head = new byte[3];
        byte[] loadHead = new byte[3];
        /// <summary>
        /// This is the image length that ConvertToBin rounds up to a multiple of 2048; it is used
        /// as the transfer length, as the checksum range and as the divisor for progress.
        /// </summary>
        int max_add = 0;
        /// <summary>
        /// This is the index of the next BinBuffer byte to send, and outVectorCode advances it.
        /// </summary>
        int addSend = 0;

        /// <summary>
        /// The number of packets received, which timer1_Tick checks during its warm-up.
        /// </summary>
        int packet_counter = 0;
        /// <summary>
        /// The unsigned 32-bit sum of image bytes 0 to max_add-1, with overflow wrapping.
        /// </summary>
        uint checkSum = 0;
        /// <summary>
        /// This selects the validator that checkAck applies to the next reply, and the message
        /// shown on a timeout.
        /// </summary>
        REQENUM request = REQENUM.get_information;
        private enum REQENUM {
            get_information,
            start_updata,
            start_vector,
            send_code,
            get_result,
            execute_application
        }
        /// <summary>
        /// The upload phase that timer1_Tick acts on; checkAck advances it on the accepted
        /// information and start replies.
        /// </summary>
        UPDATAENUM updataStep = UPDATAENUM.get_device_infomation;
        private enum UPDATAENUM {
            get_device_infomation,
            start_updata,
            send_code,
            check_result,
            finsh
        }
        /// <summary>
        /// When this is true, timer1_Tick waits for a reply instead of sending anything.
        /// </summary>
        bool waitAck = false;
        /// <summary>
        /// This counts the ticks spent waiting for a reply, and 20 of them count as a timeout.
        /// </summary>
        int timerCounter = 0;
        /// <summary>
        /// timer1's warm-up counter; once it reaches 200 it is pinned at 300 so that later ticks
        /// skip the warm-up.
        /// </summary>
        int start_update = 0;

        /// <summary>
        /// When this is false, the next send_code tick opens a new block with outVectorStart
        /// instead of sending data.
        /// </summary>
        bool vectorStart = false;
        /// <summary>
        /// The image offset sent in the block-start packet, which is taken from addSend after each
        /// block completes.
        /// </summary>
        int vector = 0;
        /// <summary>
        /// The block size; outVectorStart always sets it to 2048.
        /// </summary>
        int vectorBytes = 0;
        /// <summary>
        /// The number of bytes of the current block that have been sent so far.
        /// </summary>
        int vectorBytesSended = 0;
        /// <summary>
        /// After a block completes, this is set to 5 idle ticks that must pass before the next
        /// block start is sent.
        /// </summary>
        int vectorDelay = 0;
        /// <summary>
        /// checkResultACK sets this to 1 or 2 so the failure message can show which field failed.
        /// </summary>
        int err_type = 0;

        System.Text.StringBuilder BinText = new System.Text.StringBuilder();
        char[] hexchar = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// The port filters on these product and vendor IDs, and each device event is wired to a
        /// handler on this form.
        /// </summary>
        public FormLoader() {
            InitializeComponent();
            usb = new UsbLibrary.UsbHidPort();
            usb.ProductId = 0x5750;
            usb.VendorId = 0x0483;
            usb.OnSpecifiedDeviceArrived += new System.EventHandler(this.usbOnSpecifiedDeviceArrived);
            usb.OnSpecifiedDeviceRemoved += new System.EventHandler(this.usbOnSpecifiedDeviceRemoved);
            usb.OnDeviceArrived += new System.EventHandler(this.usbOnDeviceArrived);
            usb.OnDeviceRemoved += new System.EventHandler(this.usbOnDeviceRemoved);
            usb.OnDataRecieved += new DataRecievedEventHandler(this.usbOnDataRecieved);
            usb.OnDataSend += new System.EventHandler(this.usbOnDataSend);
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        void Encryption() {
            int j;
            for(int i = 0; i < (59*1024); i += 128) {
                for(j = 0; j < 64; j++) {
                    BinBuffer[i + j] ^= BinBuffer[i + j + 64];
                }
            }
        }


        /// <summary>
        /// The window handle is registered with the port as soon as it exists, so that device
        /// notifications arriving through WndProc can be matched.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            usb.RegisterHandle(Handle);
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// The base handling runs first, and then each message's id and WParam are passed to the
        /// port, which raises the usb events.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            usb.ParseMessages(m.Msg, m.WParam);
        }

        /// <summary>
        /// A call from another thread re-enters this method on the UI thread through Invoke, and
        /// that thread copies the data and touches the controls. Any exception from Invoke is
        /// written to the console and the packet is dropped.
        /// </summary>
        private void usbOnDataRecieved(object sender, UsbLibrary.DataRecievedEventArgs args) {
            if(this.InvokeRequired) {
                // Windows Forms are not Thread Safe, we need to invoke this :(
                // We're not in the UI thread, so we need to call Invoke
                try {
                    this.Invoke(new UsbLibrary.DataRecievedEventHandler(usbOnDataRecieved), new object[] { sender, args });
                } catch(Exception E) {
                    System.Console.WriteLine(E.ToString());
                }
                return;
            }
            // All 65 bytes are copied, so args.data must hold at least 65; the copy overwrites any
            // earlier reply that the timers have not read yet.
            packet_counter++;
            for(int i = 0; i < 65; i++) {
                inPacket[i] = args.data[i];
            }
            PacketCounter.Text = "Receive:" + packet_counter.ToString();
            dataReceived = true;
        }
        /// <summary>
        /// Until the specified device has been found, any arrival triggers another presence check.
        /// </summary>
        private void usbOnDeviceArrived(object sender, EventArgs e) {
            if(!(DeviceFounded)) {
                textBox1.Text = "Found a Device";
                usbSendConnectData();
            }
        }

        /// <summary>
        /// Clearing DeviceFounded makes UFirmware refuse to start, and stopping timer2 abandons any
        /// pending version query.
        /// </summary>
        private void usbOnSpecifiedDeviceRemoved(object sender, EventArgs e) {
            if(this.InvokeRequired)     // Windows Forms are not Thread Safe, we need to invoke this :(
                                        // We're not in the UI thread, so we need to call Invoke
            {
                this.Invoke(new EventHandler(this.usbOnSpecifiedDeviceRemoved), new object[] { sender, e });
                return;
            }
            textBox1.Text = "My device was removed";
            DeviceFounded = false;
            lb_verson.Text = "";
            timer2.Enabled = false;
        }

        /// <summary>
        /// getinfo restarts at 0, so timer2 waits 100 ticks before it asks for device information.
        /// </summary>
        private void usbOnSpecifiedDeviceArrived(object sender, EventArgs e) {
            textBox1.Text = "My Charger was found";
            DeviceFounded = true;
            timer2.Enabled = true;
            timer2.Start();
            getinfo = 0;
        }

        private void usbOnDeviceRemoved(object sender, EventArgs e) {
            if(this.InvokeRequired)     // Windows Forms are not Thread Safe, we need to invoke this :(
                                        // We're not in the UI thread, so we need to call Invoke
            {
                this.Invoke(new EventHandler(this.usbOnDeviceRemoved), new object[] { sender, e });
                return;
            }

            textBox1.Text = "Device was removed";
        }

        private void usbOnDataSend(object sender, EventArgs e) {
            textBox1.Text = "Charger Ready";
        }

        /// <summary>
        /// Runs from FormLoader_Shown. It parses the embedded firmware but leaves DownLoad
        /// disabled, so a file or boot image must be chosen before an update can start.
        /// </summary>
        private void loadApp() {
            Assembly thisExe;                                                   //获得当前正在调用此方法的程序集实例
            thisExe = Assembly.GetExecutingAssembly();
            // The resource name is the assembly name followed by ".rom.hex".
            String resource = thisExe.GetName().Name + ".rom.hex";              //嵌入的固件资源名
            Stream file = thisExe.GetManifestResourceStream(resource);          //获取该资源的字节流
            using(System.IO.StreamReader reader = new System.IO.StreamReader(file))   //以文本方式读取.hex文件
                BinBuffer = ConvertToBin(reader.ReadToEnd());
            btn_boot.Enabled = true;
            btn_app.Enabled = true;
            DownLoad.Enabled = false;
        }

        /// <summary>
        /// The file is parsed as soon as it is chosen. DownLoad is enabled even if the parse fails,
        /// because DownLoad_Click checks FileLoaded again.
        /// </summary>
        private void btn_app_Click(object sender, EventArgs e) {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Hex Files|*.hex|Text Files|*.txt|All Files|*.*";
            if(dlg.ShowDialog() == DialogResult.OK) {
                using(System.IO.StreamReader reader = new System.IO.StreamReader(dlg.FileName))
                    BinBuffer = ConvertToBin(reader.ReadToEnd());
                // The title bar shows the path of the chosen file.
                DownLoad.Enabled = true;
                this.Text = dlg.FileName;
            }
        }

        //发送链接数据
        private void usbSendConnectData() {
            // The probe runs only while the specified device is absent; any exception from the
            // port is shown in a message box.
            if(!DeviceFounded) {
                try {
                    // 22352 and 1155 are the decimal forms of 0x5750 and 0x0483, the IDs that the
                    // constructor sets.
                    usb.ProductId = 22352;// 0x5750;
                    usb.VendorId = 1155;// 0x0483;
                    usb.CheckDevicePresent();
                } catch(Exception E) {
                    MessageBox.Show(E.ToString());
                }
            }
        }

        /// <summary>
        /// Without a device, this shows a message and probes again. With a loaded image, it sends
        /// the command 0x0f packet and then resets every transfer field before it enables timer1.
        /// </summary>
        private void UFirmware() {
            if(!(DeviceFounded)) {
                MessageBox.Show("Not Found a Device！");
                usbSendConnectData();
                return;
            }
            if(FileLoaded) {
                outPacket[0] = 0;
                // Only bytes 0 to 7 are written here; the remaining bytes keep whatever the
                // previous packet left in them.
                outPacket[1] = 0x0f;
                outPacket[2] = 3;
                outPacket[3] = 0x88;
                outPacket[4] = 0;
                outPacket[5] = 0x88;
                outPacket[6] = 0xff;
                outPacket[7] = 0xff;
                usb.SpecifiedDevice.SendData(outPacket);
                // A reset start_update means each upload repeats the 200-tick warm-up.
                start_update = 0;
                addSend = 0;
                progressBar1.Value = 0;
                updataStep = UPDATAENUM.get_device_infomation;
                request = REQENUM.get_information;
                waitAck = false;
                timerCounter = 0;
                vectorStart = false;
                vectorBytesSended = 0;
                vector = 0;
                timer1.Enabled = true;
                DownLoad.Text = "Wait...";
                dataReceived = false;
                return;
            } else {
                MessageBox.Show("File not Load");
            }
        }
        private void DownLoad_Click(object sender, EventArgs e) {
            // Clicking while timer1 runs does nothing, so a running transfer cannot be restarted
            // from its middle.
            if(timer1.Enabled)
                return;


            if(FileLoaded) {
                UFirmware();
            }
        }

        /// <summary>
        /// Each tick does one of three things: it advances the warm-up, it waits for or checks a
        /// reply, or it sends the next packet for updataStep. An accepted reply falls through to
        /// the dispatch in the same tick, so the next packet goes out at once.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e) {

            // Ticks are ignored and any stale reply is dropped until the device reports 65-byte
            // output reports.
            if(HIDDevice.OutputLength != 65) {
                dataReceived = false;
                return;
            }

            // Ticks 1 to 199 only wait.
            start_update++;
            if(start_update < 200) {
                // At tick 100, the information request goes out unless exactly one packet has
                // arrived, and the packet counter is then reset.
                if(start_update == 100) {
                    if(packet_counter != 1) {
                        outGetDviceInfomation();
                        packet_counter = 0;
                    }
                }
                return;
            } else {
                // The counter jumps past 200, so this branch is skipped for the rest of the
                // transfer.
                start_update = 300;
            }

            bool err = false;
            // A reply is validated at most once, because dataReceived is cleared before checkAck
            // runs.
            if(waitAck) {
                if(dataReceived) {
                    dataReceived = false;
                    timerCounter = 0;
                    if(checkAck())
                        err = false;
                    else
                        err = true;
                    waitAck = false;
                } else {
                    timerCounter++;
                    // After 20 silent ticks, the information request is retried: clearing waitAck
                    // lets the next tick resend it, because updataStep is still
                    // get_device_infomation. Any other request stops the transfer.
                    if(timerCounter >= 20) {
                        timerCounter = 0;
                        if(request == REQENUM.get_information) {
                            waitAck = false;
                            return;
                        }
                        DownLoad.Text = "Update";
                        timer1.Enabled = false;
                        if(request == REQENUM.start_updata)
                            MessageBox.Show("start updata err1");
                        else if(request == REQENUM.start_vector)
                            MessageBox.Show("start vector err1");
                        else if(request == REQENUM.get_result)
                            MessageBox.Show("get result err1");
                    }
                    return;
                }
                if(err) {
                    DownLoad.Text = "Update";
                    timer1.Enabled = false;
                    if(request == REQENUM.start_updata)
                        MessageBox.Show("start updata err2");
                    else if(request == REQENUM.start_vector)
                        MessageBox.Show("start vector err2");
                    else if(request == REQENUM.get_result)
                        MessageBox.Show("get result err2-" + err_type.ToString());
                    timerCounter = 0;
                    return;
                }
            }

            // Each branch sends one packet and records the request whose reply checkAck must
            // validate.
            if(updataStep == UPDATAENUM.get_device_infomation) {
                outGetDviceInfomation();
                waitAck = true;
                timerCounter = 0;
                request = REQENUM.get_information;
            } else if(updataStep == UPDATAENUM.start_updata) {
                outStartSignal();
                waitAck = true;
                timerCounter = 0;
                request = REQENUM.start_updata;
            } else if(updataStep == UPDATAENUM.send_code) {
                if(outCodeDate()) {
                    outCheckResult();
                    waitAck = true;
                    timerCounter = 0;
                    request = REQENUM.get_result;
                    updataStep = UPDATAENUM.check_result;
                }

            } else if(updataStep == UPDATAENUM.check_result) {
                // updataStep reaches check_result only once the result reply has been accepted, so
                // the execute command goes out in that same tick and the upload ends.
                outExecutApp();
                vectorStart = false;
                timer1.Enabled = false;
                FileLoaded = true;
                btn_app.Enabled = true;
                btn_boot.Enabled = true;
                DownLoad.Text = "Update";
                MessageBox.Show("Upgrade Complete");
                updataStep = UPDATAENUM.finsh;
            }
        }

        // Out the Check Result
        private void outCheckResult() {
            // Command 4 has no arguments; bytes 2 to 64 are cleared.
            outPacket[0] = 0;
            outPacket[1] = 4;

            for(int i = 2; i < 65; i++) {
                outPacket[i] = 0x00;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
        }

        // Out Get device infomation signal
        private void outGetDviceInfomation() {
            // Command 0 has no arguments. When no device is present, timer2 is stopped as well
            // because timer2 also calls this method.
            outPacket[0] = 0;
            outPacket[1] = 0;

            for(int i = 2; i < 65; i++) {
                outPacket[i] = 0x00;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                timer2.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
        }

        //Out start updata signal
        private void outStartSignal() {
            // The checksum is taken over the padded length, so any 0xFF fill up to max_add is
            // included in the sum.
            checkSum = 0;
            for(int i = 0; i < max_add; i++) {
                checkSum += BinBuffer[i];
            }
            outPacket[0] = 0;
            outPacket[1] = 1;
            // Both the length and the checksum go out as 32-bit big-endian values; for example, a
            // max_add of 6144 (0x1800) fills bytes 2 to 5 with 00 00 18 00.
            outPacket[2] = (byte)((max_add >> 24) & 0xff);
            outPacket[3] = (byte)((max_add >> 16) & 0xff);
            outPacket[4] = (byte)((max_add >> 8) & 0xff);
            outPacket[5] = (byte)((max_add >> 0) & 0xff);
            outPacket[6] = (byte)((checkSum >> 24) & 0xff);
            outPacket[7] = (byte)((checkSum >> 16) & 0xff);
            outPacket[8] = (byte)((checkSum >> 8) & 0xff);
            outPacket[9] = (byte)((checkSum >> 0) & 0xff);
            for(int i = 10; i < 65; i++) {
                outPacket[i] = 0x00;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
        }

        //Out the app executable command
        private void outExecutApp() {
            outPacket[0] = 0;
            outPacket[1] = 5;

            for(int i = 2; i < 65; i++) {
                outPacket[i] = 0x00;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
        }

        /// <summary>
        /// True when the reply is accepted; timer1_Tick treats a false return as a failure.
        /// </summary>
        private bool checkAck() {
            // Only the information and start replies move updataStep forward. An accepted
            // block-start reply instead lets outCodeDate begin sending data, and an accepted
            // result reply leaves the step at check_result for the execute command.
            bool accepted = false;
            if(request == REQENUM.get_information) {
                if(checkDeviceInformationACK()) {
                    updataStep = UPDATAENUM.start_updata;
                    accepted = true;
                } else
                    accepted = false;
            } else if(request == REQENUM.start_updata) {
                if(checkStartAck()) {
                    updataStep = UPDATAENUM.send_code;
                    accepted = true;
                } else
                    accepted = false;
            } else if(request == REQENUM.start_vector) {
                if(checkVectorACK()) {
                    accepted = true;
                    vectorStart = true;
                    vectorBytesSended = 0;
                }
            } else if(request == REQENUM.get_result) {
                if(checkResultACK()) {
                    accepted = true;
                }
            }
            return accepted;
        }

        /// <summary>
        /// The device must echo command 4 in byte 1 and report 1 in byte 2. If both checks fail,
        /// err_type ends as 2 because that check runs last.
        /// </summary>
        private bool checkResultACK() {
            int err = 0;
            err_type = 0;

            if(inPacket[1] != 4) {
                err++;
                err_type = 1;
            }
            if(inPacket[2] != 1) {
                err++;
                err_type = 2;
            }

            if(err == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Byte 1 must be 0 and byte 2 must be 13, which is shown as version "1.3" (13/10 = 1,
        /// 13%10 = 3). Bytes 3 to 5 must each be 0x55.
        /// </summary>
        private bool checkDeviceInformationACK() {
            if(inPacket[1] != 0) {
                return false;
            }
            if(inPacket[2] != 13) {
                return false;
            }
            // The label is written before the 0x55 check, so it can show the version even when the
            // reply is then rejected.
            lb_verson.Text = "Boot Version:" + (inPacket[2] / 10) + "." + (inPacket[2] % 10);
            if(inPacket[3] != 0x55 || inPacket[4] != 0x55 || inPacket[5] != 0x55)
                return false;

            return true;
        }

        /// <summary>
        /// The reply must echo all 65 bytes of the start packet, which include the length and
        /// checksum.
        /// </summary>
        private bool checkStartAck() {
            int err = 0;
            for(int i = 0; i < 65; i++) {
                if(inPacket[i] != outPacket[i]) {
                    err++;
                }
            }
            if(err == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The reply must echo the first 8 bytes of the block-start packet, which hold the command,
        /// offset and size, and byte 8 must equal 1.
        /// </summary>
        private bool checkVectorACK() {
            int err = 0;
            for(int i = 0; i < 8; i++) {
                if(inPacket[i] != outPacket[i]) {
                    err++;
                }
            }
            if(inPacket[8] != 1) {
                err++;
            }
            if(err == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// One block cycle: a block-start packet that must be acknowledged, then 33 data packets of
        /// up to 63 bytes (2048 = 32*63 + 32), then 5 idle ticks before the next block start.
        /// Progress is refreshed on every call.
        /// </summary>
        private bool outCodeDate() {
            if(!vectorStart) {
                outVectorStart();
                waitAck = true;
                timerCounter = 0;
                request = REQENUM.start_vector;
            } else {
                // When a block completes, the next block's offset is taken from addSend, and its
                // byte count is reset.
                if(vectorDelay == 0) {
                    if(outVectorCode()) {
                        vector = addSend;
                        vectorBytesSended = 0;
                        vectorDelay = 5;
                    }
                } else {
                    // The tick that brings the delay down to 0 also clears vectorStart, so the
                    // following tick sends the next block start.
                    if(vectorDelay > 0)
                        vectorDelay--;
                    if(vectorDelay == 0)
                        vectorStart = false;
                }
            }
            // For example, 4096 of 8192 bytes sent gives 50 percent. ConvertToBin makes max_add at
            // least 2048, so this division never divides by zero.
            int temp = addSend * 100 / max_add;
            if(temp > 100)
                temp = 100;
            progressBar1.Value = temp;
            // Because max_add is a multiple of 2048, this condition becomes true on the same tick
            // that the final block completes.
            if(addSend >= max_add) {
                vector = 0;
                return true;
            }
            return false;
        }

        // out the vector start
        private void outVectorStart() {
            // Command 2 carries a 32-bit big-endian offset in bytes 2 to 5 and a 16-bit size in
            // bytes 6 and 7; for 2048, byte 6 is 0x08 and byte 7 is 0x00.
            vectorBytes = 2048;
            outPacket[0] = 0;
            outPacket[1] = 2;
            outPacket[2] = (byte)((vector >> 24) & 0xff);
            outPacket[3] = (byte)((vector >> 16) & 0xff);
            outPacket[4] = (byte)((vector >> 8) & 0xff);
            outPacket[5] = (byte)((vector >> 0) & 0xff);
            outPacket[6] = (byte)((vectorBytes >> 8));
            outPacket[7] = (byte)((vectorBytes >> 0) & 0xff);
            for(int i = 8; i < 65; i++) {
                outPacket[i] = 0x00;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
        }

        // out the vector code
        private bool outVectorCode() {
            // Command 3 sends the payload in bytes 2 to 64.
            outPacket[0] = 0;
            outPacket[1] = 3;
            // Once the block's 2048 bytes have been sent, the rest of the packet is filled with
            // zeros; in the 33rd packet, only the first 32 payload bytes are data.
            for(int i = 0; i < 63; i++) {
                if(vectorBytesSended < vectorBytes) {
                    outPacket[i + 2] = BinBuffer[addSend];
                    vectorBytesSended++;
                    addSend++;
                } else
                    outPacket[i + 2] = 0;
            }
            if(usb.SpecifiedDevice != null) {
                usb.SpecifiedDevice.SendData(outPacket);
            } else {
                DownLoad.Text = "Update";
                timer1.Enabled = false;
                MessageBox.Show("Sorry but your device is not present. Plug it in!! ");
            }
            // The return value is true only on the call that sends the block's final byte.
            if(vectorBytesSended == vectorBytes)
                return true;
            else
                return false;
        }
        //convert from .hex to binary
        private byte[] ConvertToBin(String HexFile) {

            int i = 0;
            int len = 0;
            int offset = 0;
            int vec = 0;
            int offs_h = 0;

            // The image starts filled with 0xFF, so any gap between records stays 0xFF.
            byte[] tempFile = new byte[512 * 1024];
            String HexByte = null;
            max_add = 0;
            for(int j = 0; j < 512 * 1024; j++) {
                tempFile[j] = 0xFF;
            }
            // The text must begin with ':'; otherwise the blank image is returned with FileLoaded
            // false.
            if(HexFile[i] != ':') {
                System.Windows.Forms.MessageBox.Show("Err hex");
                FileLoaded = false;
                return tempFile;
            }
            while(i < HexFile.Length) {

                // Any character other than ':' is passed over one at a time, which skips line
                // endings and the unread parts of records whose type is neither 0 nor 4.
                if(HexFile[i] == ':') {
                    i++;
                    HexByte = HexFile.Substring(i, 2);
                    len = int.Parse(HexByte, System.Globalization.NumberStyles.HexNumber);
                    i += 2;
                    HexByte = HexFile.Substring(i, 4);
                    offset = int.Parse(HexByte, System.Globalization.NumberStyles.HexNumber);
                    i += 4;
                    HexByte = HexFile.Substring(i, 2);
                    offs_h = int.Parse(HexByte, System.Globalization.NumberStyles.HexNumber);
                    i += 2;
                    // Type 4 sets the upper 16 bits of the address; for example, "0800" makes vec
                    // 0x08000000.
                    if(offs_h == 4) {
                        HexByte = HexFile.Substring(i, 4);
                        vec = int.Parse(HexByte, System.Globalization.NumberStyles.HexNumber);
                        vec = vec << 16;
                        i += 4;
                    } else if(offs_h == 0) {
                        for(int j = 0; j < len; j++) {
                            HexByte = HexFile.Substring(i, 2);
                            i += 2;
                            // Any data address below 0x08004000 rejects the whole file.
                            if((vec + offset) < 0x08004000) {
                                System.Windows.Forms.MessageBox.Show("Not STM32 Hex File");
                                FileLoaded = false;
                                return tempFile;
                            }
                            // Data past the image is not stored; max_add still grows, so the
                            // length check below refuses the file.
                            if((vec + offset - 0x08004000) < tempFile.Length)
                                tempFile[vec + offset - 0x08004000] = (byte)(int.Parse(HexByte, System.Globalization.NumberStyles.HexNumber));
                            offset++;
                        }
                        // read the checksum
                        HexByte = HexFile.Substring(i, 2);
                        i += 2;
                        // This is the end of the record's data within the image; max_add keeps the
                        // largest such end.
                        int temp = vec + offset - 0x08004000;
                        if(max_add < temp)
                            max_add = temp;
                    }
                }
                // This skips the character after a record; for a data record that is the line
                // break.
                i++;
            }
            // The length is rounded up to the next multiple of 2048, and a whole block is added
            // even when it is already on a boundary: 100 becomes 2048 and 4096 becomes 6144.
            max_add = max_add + 2048 - (max_add % 2048);
            lb_verson.Text = "file length:" + max_add;
            // The limit is 524288 - 20480 = 503808 bytes.
            if(max_add > 1024 * 1024 / 2 - 20 * 1024) {
                System.Windows.Forms.MessageBox.Show("hex length Err!");
                FileLoaded = false;
                return tempFile;
            }
            offset = 0;
            FileLoaded = true;
            return tempFile;
        }
        // Convert the data to the hex code
        private String ConvertToHex(byte data) {
            char h, l;
            String c = null;

            h = hexchar[data / 16];
            l = hexchar[data % 16];

            c += h;
            c += l;
            return c;
        }

        private void FormLoader_MouseUp(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// The embedded "&lt;assembly name&gt;.loader.hex" resource is parsed, and FileLoaded is
        /// then forced to true whatever the parse returned.
        /// </summary>
        private void btn_boot_Click(object sender, EventArgs e) {
            Assembly thisExe;
            thisExe = Assembly.GetExecutingAssembly();
            String resource = thisExe.GetName().Name + ".loader.hex";
            Stream file = thisExe.GetManifestResourceStream(resource);
            using(System.IO.StreamReader reader = new System.IO.StreamReader(file))
                BinBuffer = ConvertToBin(reader.ReadToEnd());
            FileLoaded = true;
            btn_boot.Enabled = false;
            btn_app.Enabled = true;
            DownLoad.Enabled = true;
        }

        //recieving the boot version
        private void timer2_Tick(object sender, EventArgs e) {
            // A reply that arrives while getinfo is still counting to 100 stops timer2 and clears
            // the label. After the request has gone out, timer2 stops only when the reply passes
            // checkDeviceInformationACK.
            if(dataReceived) {
                dataReceived = false;
                lb_verson.Text = inPacket[2].ToString();
                if(getinfo < 100) {
                    timer2.Enabled = false;
                    getinfo = 0;
                    lb_verson.Text = "";
                } else {
                    if(checkDeviceInformationACK())
                        timer2.Enabled = false;
                }
            }
            // After 100 ticks, the information request is sent once, and getinfo is set to 200 so
            // that it is not sent again.
            if(getinfo < 100)
                getinfo++;
            else if(getinfo == 100) {
                outGetDviceInfomation();
                getinfo = 200;
            }
        }

        /// <summary>
        /// The embedded firmware is loaded once the form is first shown, so parse errors appear in
        /// front of a visible window.
        /// </summary>
        private void FormLoader_Shown(object sender, EventArgs e) {
            loadApp();
        }
    }
}
