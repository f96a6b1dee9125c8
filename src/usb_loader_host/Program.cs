using System;
using System.Windows.Forms;

namespace usb_loader_host {
    static class Program {
        [STAThread]
        static void Main() {
            Application.Run(new FormLoader());
        }
    }
}
