namespace PakingVideoWindowsService
{
    partial class frmTest
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOutUpLoad = new System.Windows.Forms.Button();
            this.btnInUpLoad = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnOutUpLoad
            // 
            this.btnOutUpLoad.Location = new System.Drawing.Point(52, 105);
            this.btnOutUpLoad.Name = "btnOutUpLoad";
            this.btnOutUpLoad.Size = new System.Drawing.Size(88, 22);
            this.btnOutUpLoad.TabIndex = 3;
            this.btnOutUpLoad.Text = "出口车辆上传";
            this.btnOutUpLoad.UseVisualStyleBackColor = true;
            this.btnOutUpLoad.Click += new System.EventHandler(this.btnOutUpLoad_Click);
            // 
            // btnInUpLoad
            // 
            this.btnInUpLoad.Location = new System.Drawing.Point(52, 72);
            this.btnInUpLoad.Name = "btnInUpLoad";
            this.btnInUpLoad.Size = new System.Drawing.Size(88, 22);
            this.btnInUpLoad.TabIndex = 2;
            this.btnInUpLoad.Text = "入口车辆上传";
            this.btnInUpLoad.UseVisualStyleBackColor = true;
            this.btnInUpLoad.Click += new System.EventHandler(this.btnInUpLoad_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(52, 143);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 22);
            this.button1.TabIndex = 4;
            this.button1.Text = "清除手机平台数据";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(168, 215);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(88, 22);
            this.button2.TabIndex = 5;
            this.button2.Text = "test";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(168, 87);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(100, 96);
            this.richTextBox1.TabIndex = 6;
            this.richTextBox1.Text = "";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(12, 215);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(101, 22);
            this.button3.TabIndex = 7;
            this.button3.Text = "银商付款码测试";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(180, 12);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(88, 22);
            this.button4.TabIndex = 8;
            this.button4.Text = "机器人调试";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnOutUpLoad);
            this.Controls.Add(this.btnInUpLoad);
            this.MaximizeBox = false;
            this.Name = "frmTest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmTest";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTest_FormClosing);
            this.Load += new System.EventHandler(this.frmTest_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOutUpLoad;
        private System.Windows.Forms.Button btnInUpLoad;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
    }
}
