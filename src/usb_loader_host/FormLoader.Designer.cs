namespace usb_loader_host
{
    partial class FormLoader
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.DownLoad = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btn_app = new System.Windows.Forms.Button();
            this.PacketCounter = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btn_boot = new System.Windows.Forms.Button();
            this.lb_verson = new System.Windows.Forms.Label();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(11, 152);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(450, 22);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 0;
            // 
            // DownLoad
            // 
            this.DownLoad.Enabled = false;
            this.DownLoad.Location = new System.Drawing.Point(86, 42);
            this.DownLoad.Margin = new System.Windows.Forms.Padding(2);
            this.DownLoad.Name = "DownLoad";
            this.DownLoad.Size = new System.Drawing.Size(93, 26);
            this.DownLoad.TabIndex = 2;
            this.DownLoad.Text = "Update";
            this.DownLoad.UseVisualStyleBackColor = true;
            this.DownLoad.Click += new System.EventHandler(this.DownLoad_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(11, 127);
            this.textBox1.Margin = new System.Windows.Forms.Padding(2);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(343, 21);
            this.textBox1.TabIndex = 5;
            // 
            // btn_app
            // 
            this.btn_app.Location = new System.Drawing.Point(86, 7);
            this.btn_app.Margin = new System.Windows.Forms.Padding(2);
            this.btn_app.Name = "btn_app";
            this.btn_app.Size = new System.Drawing.Size(93, 26);
            this.btn_app.TabIndex = 6;
            this.btn_app.Text = "Load Firmware";
            this.btn_app.UseVisualStyleBackColor = true;
            this.btn_app.Click += new System.EventHandler(this.btn_app_Click);
            // 
            // PacketCounter
            // 
            this.PacketCounter.Location = new System.Drawing.Point(358, 127);
            this.PacketCounter.Margin = new System.Windows.Forms.Padding(2);
            this.PacketCounter.Name = "PacketCounter";
            this.PacketCounter.Size = new System.Drawing.Size(103, 21);
            this.PacketCounter.TabIndex = 7;
            // 
            // timer1
            // 
            this.timer1.Interval = 12;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btn_boot
            // 
            this.btn_boot.Location = new System.Drawing.Point(358, 470);
            this.btn_boot.Margin = new System.Windows.Forms.Padding(2);
            this.btn_boot.Name = "btn_boot";
            this.btn_boot.Size = new System.Drawing.Size(118, 26);
            this.btn_boot.TabIndex = 8;
            this.btn_boot.Text = "Load Boot file";
            this.btn_boot.UseVisualStyleBackColor = true;
            this.btn_boot.Visible = false;
            this.btn_boot.Click += new System.EventHandler(this.btn_boot_Click);
            // 
            // lb_verson
            // 
            this.lb_verson.AutoSize = true;
            this.lb_verson.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lb_verson.Location = new System.Drawing.Point(22, 110);
            this.lb_verson.Name = "lb_verson";
            this.lb_verson.Size = new System.Drawing.Size(0, 12);
            this.lb_verson.TabIndex = 9;
            // 
            // timer2
            // 
            this.timer2.Interval = 5;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label1.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 21);
            this.label1.TabIndex = 10;
            this.label1.Text = "1.Click";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label2.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(189, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(226, 21);
            this.label2.TabIndex = 11;
            this.label2.Text = "select update firmware(.hex)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label3.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(7, 47);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 21);
            this.label3.TabIndex = 12;
            this.label3.Text = "2.Cllik ";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label4.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(189, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(229, 21);
            this.label4.TabIndex = 13;
            this.label4.Text = "wait for upgrading complete";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label5.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(7, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(443, 42);
            this.label5.TabIndex = 14;
            this.label5.Text = "3. If upgrade fail, don\'t plug out USB cable or shutdown \r\ncharger,just close and " +
    "restart this software then retry.";
            // 
            // FormLoader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::UpgradeFirmware.Properties.Resources.background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(484, 507);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lb_verson);
            this.Controls.Add(this.btn_boot);
            this.Controls.Add(this.PacketCounter);
            this.Controls.Add(this.btn_app);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.DownLoad);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximumSize = new System.Drawing.Size(500, 600);
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "FormLoader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CDR-8000L Update";
            this.Shown += new System.EventHandler(this.FormLoader_Shown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FormLoader_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button DownLoad;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btn_app;
        private System.Windows.Forms.TextBox PacketCounter;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btn_boot;
        private System.Windows.Forms.Label lb_verson;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
    }
}
