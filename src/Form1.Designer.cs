namespace TCConfigII
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button3 = new System.Windows.Forms.Button();
            this.DevDataList_listView = new System.Windows.Forms.ListView();
            this.DevName_columnHeader = new System.Windows.Forms.ColumnHeader();
            this.DevIP_columnHeader = new System.Windows.Forms.ColumnHeader();
            this.ConnectBtn = new System.Windows.Forms.Button();
            this.ConnectToPrinter_btn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(497, 12);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(141, 38);
            this.button3.TabIndex = 3;
            this.button3.Text = "Search for TCPConv 2 devices on LAN";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // DevDataList_listView
            // 
            this.DevDataList_listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DevName_columnHeader,
            this.DevIP_columnHeader});
            this.DevDataList_listView.FullRowSelect = true;
            this.DevDataList_listView.GridLines = true;
            this.DevDataList_listView.Location = new System.Drawing.Point(12, 12);
            this.DevDataList_listView.MultiSelect = false;
            this.DevDataList_listView.Name = "DevDataList_listView";
            this.DevDataList_listView.Size = new System.Drawing.Size(479, 216);
            this.DevDataList_listView.TabIndex = 4;
            this.DevDataList_listView.UseCompatibleStateImageBehavior = false;
            this.DevDataList_listView.View = System.Windows.Forms.View.Details;
            this.DevDataList_listView.SelectedIndexChanged += new System.EventHandler(this.DevDataList_listView_SelectedIndexChanged);
            // 
            // DevName_columnHeader
            // 
            this.DevName_columnHeader.Text = "Device name";
            this.DevName_columnHeader.Width = 211;
            // 
            // DevIP_columnHeader
            // 
            this.DevIP_columnHeader.Text = "Device IP address";
            this.DevIP_columnHeader.Width = 261;
            // 
            // ConnectBtn
            // 
            this.ConnectBtn.Location = new System.Drawing.Point(497, 190);
            this.ConnectBtn.Name = "ConnectBtn";
            this.ConnectBtn.Size = new System.Drawing.Size(141, 38);
            this.ConnectBtn.TabIndex = 5;
            this.ConnectBtn.Text = "Connect to TCPConv 2";
            this.ConnectBtn.UseVisualStyleBackColor = true;
            this.ConnectBtn.Click += new System.EventHandler(this.ConnectBtn_Click);
            // 
            // ConnectToPrinter_btn
            // 
            this.ConnectToPrinter_btn.Location = new System.Drawing.Point(497, 146);
            this.ConnectToPrinter_btn.Name = "ConnectToPrinter_btn";
            this.ConnectToPrinter_btn.Size = new System.Drawing.Size(141, 38);
            this.ConnectToPrinter_btn.TabIndex = 6;
            this.ConnectToPrinter_btn.Text = "Connect to Printer";
            this.ConnectToPrinter_btn.UseVisualStyleBackColor = true;
            this.ConnectToPrinter_btn.Click += new System.EventHandler(this.ConnectToPrinter_btn_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(643, 247);
            this.Controls.Add(this.ConnectToPrinter_btn);
            this.Controls.Add(this.ConnectBtn);
            this.Controls.Add(this.DevDataList_listView);
            this.Controls.Add(this.button3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TC2Config v1.02 - Search tool for TCPConv 2";
            this.MouseHover += new System.EventHandler(this.MouseOverForm);
            this.ResumeLayout(false);

        }

        #endregion
        public System.Windows.Forms.Button button3;
        private System.Windows.Forms.ListView DevDataList_listView;
        private System.Windows.Forms.ColumnHeader DevName_columnHeader;
        private System.Windows.Forms.ColumnHeader DevIP_columnHeader;
        public System.Windows.Forms.Button ConnectBtn;
        public System.Windows.Forms.Button ConnectToPrinter_btn;
    }
}
