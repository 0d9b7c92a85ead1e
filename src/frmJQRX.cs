/*
 * Manual test form that feeds JSON typed into the text box to the cash-receiving handler of kiosk
 * "1" held by MainStarter.mainJQRX. MainStarter must already be initialised for the lookup to
 * succeed.
 */
using Reformer.Parking.Machine;
using System;
using MachineLib;
using Util;
using MachineLib.JQRXModel;
using ACS_Parking.Commons.Interface;
using System.Windows.Forms;

namespace PakingVideoWindowsService
{
    public class frmJQRX : Form
    {
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btnreceive_cash;
        private System.ComponentModel.IContainer components = null;

        public frmJQRX()
        {
            InitializeComponent();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            
        }

        private void btnreceive_cash_Click(object sender, EventArgs e)
        {
            // The kiosk is looked up under the key "1". The cast below throws InvalidCastException
            // unless it is a JQRXMachineEntity.
            IMachine machine = MainStarter.mainJQRX.GetRFMachine("1");
            // If GetRFMachine returns null, this cast yields null and the next line throws
            // NullReferenceException.
            JQRXMachineEx.JQRXMachineEntity jqrxMachine = (JQRXMachineEx.JQRXMachineEntity)machine;
            // The whole text box content is deserialised as one In_equipment_receive_cash object
            // and passed straight to the kiosk handler. Parse errors are not caught here.
            jqrxMachine.Process_equipment_receive_cash(Util.JSONConvert.Newtonsoft_JsonDeserialize<In_equipment_receive_cash>(txtInput.Text));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtInput = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.btnreceive_cash = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(79, 54);
            this.txtInput.Multiline = true;
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(606, 167);
            this.txtInput.TabIndex = 0;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(631, 420);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(88, 22);
            this.button2.TabIndex = 6;
            this.button2.Text = "test";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // btnreceive_cash
            // 
            this.btnreceive_cash.Location = new System.Drawing.Point(98, 270);
            this.btnreceive_cash.Name = "btnreceive_cash";
            this.btnreceive_cash.Size = new System.Drawing.Size(88, 22);
            this.btnreceive_cash.TabIndex = 7;
            this.btnreceive_cash.Text = "收纸币";
            this.btnreceive_cash.UseVisualStyleBackColor = true;
            this.btnreceive_cash.Click += new System.EventHandler(this.btnreceive_cash_Click);
            // 
            // frmJQRX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(812, 473);
            this.Controls.Add(this.btnreceive_cash);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.txtInput);
            this.Name = "frmJQRX";
            this.Text = "frmJQRX";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
