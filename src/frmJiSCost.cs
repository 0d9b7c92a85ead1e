/*
 * Stand-alone fee-calculation test form. On load it connects to the database from app settings,
 * loads configuration, the table cache and JiSCost, then lists the charge rules filtered by
 * UserType='1'. The button parses the entry and exit texts and shows the amount that JiSCost.Money
 * returns for the chosen rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACS_Parking.Model;
using PakingVideo_ParkingCharge;
using System.Configuration;
using ACS_Parking.Commons;
using Commons.Forms;
using ACS_Parking.Commons.CommonData;

namespace PakingVideoWindowsService
{
    public class frmJiSCost : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_Money;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtOutTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtInTime;
        private System.Windows.Forms.Label label3;
        private DevExpress.XtraEditors.ComboBoxEdit cmb_ChargeType;
        private System.ComponentModel.IContainer components = null;

        ACS_Parking.BLL.tc_chargerule bll_rule = new ACS_Parking.BLL.tc_chargerule();

        public frmJiSCost()
        {
            InitializeComponent();
        }

        private void frmJiSCost_Load(object sender, EventArgs e)
        {
            // The connection string is assigned before anything else, because Get_ConfigInfo reads
            // its settings from the database.
            ACS_Parking.DBUtility.DbHelperMySQL.connectionString = ConfigurationManager.AppSettings["ConnectionString"];

            ConfigInfo.Get_ConfigInfo(false);//数据库获取配置信息
            // The table cache and JiSCost.Init come after the configuration load and before any
            // fee can be calculated on the button.
            TableDataCache.LoadTableCache();
            JiSCost.Init();

            this.cmb_ChargeType.Properties.Items.Clear();
            // The placeholder string sits at index 0, ahead of the rule objects, and the button
            // rejects that index.
            this.cmb_ChargeType.Properties.Items.Add("----请选择----");

            var list = bll_rule.GetModelList("UserType='1'");
            if (list != null)
            {
                this.cmb_ChargeType.Properties.Items.AddRange(list.ToArray());
                // When the rule list is null, only the placeholder is added and no selection is
                // set.
                this.cmb_ChargeType.SelectedIndex = 0;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Index 0 is the placeholder string. Letting it through would make the as-cast below
            // return null.
            if (this.cmb_ChargeType.SelectedIndex == 0)
            {
                DevMessageBox.Info("请选择收费规则");
                return;
            }

            // DateTime.Parse throws FormatException on unparsable text, and nothing here catches
            // it. The default texts put the exit exactly five days after the entry.
            DateTime InTime = DateTime.Parse(this.txtInTime.Text);
            DateTime OutTime = DateTime.Parse(this.txtOutTime.Text);
            ACS_Parking.Model.tc_chargerule tc_rule_info = this.cmb_ChargeType.SelectedItem as ACS_Parking.Model.tc_chargerule;
            // The fourth argument is always passed as 0 from this tool, and the result is shown
            // with its default ToString formatting.
            this.txt_Money.Text = JiSCost.Money(InTime, OutTime, tc_rule_info, 0).ToString();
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
            this.label1 = new System.Windows.Forms.Label();
            this.txt_Money = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.txtOutTime = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtInTime = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmb_ChargeType = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cmb_ChargeType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(78, 154);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 37;
            this.label1.Text = "费用：";
            // 
            // txt_Money
            // 
            this.txt_Money.Location = new System.Drawing.Point(125, 151);
            this.txt_Money.Name = "txt_Money";
            this.txt_Money.Size = new System.Drawing.Size(151, 21);
            this.txt_Money.TabIndex = 36;
            this.txt_Money.Text = "1";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(125, 191);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(88, 22);
            this.button3.TabIndex = 35;
            this.button3.Text = "动态库算费";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(55, 115);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 34;
            this.label5.Text = "收费规则：";
            // 
            // txtOutTime
            // 
            this.txtOutTime.Location = new System.Drawing.Point(125, 73);
            this.txtOutTime.Name = "txtOutTime";
            this.txtOutTime.Size = new System.Drawing.Size(151, 21);
            this.txtOutTime.TabIndex = 32;
            this.txtOutTime.Text = "2016-12-25 22:16:40";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(54, 76);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 31;
            this.label4.Text = "出场时间：";
            // 
            // txtInTime
            // 
            this.txtInTime.Location = new System.Drawing.Point(125, 38);
            this.txtInTime.Name = "txtInTime";
            this.txtInTime.Size = new System.Drawing.Size(151, 21);
            this.txtInTime.TabIndex = 30;
            this.txtInTime.Text = "2016-12-20 22:16:40";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(54, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 29;
            this.label3.Text = "进场时间：";
            // 
            // cmb_ChargeType
            // 
            this.cmb_ChargeType.Location = new System.Drawing.Point(126, 110);
            this.cmb_ChargeType.Name = "cmb_ChargeType";
            this.cmb_ChargeType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmb_ChargeType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cmb_ChargeType.Size = new System.Drawing.Size(150, 21);
            this.cmb_ChargeType.TabIndex = 199;
            // 
            // frmJiSCost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 259);
            this.Controls.Add(this.cmb_ChargeType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txt_Money);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtOutTime);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtInTime);
            this.Controls.Add(this.label3);
            this.Name = "frmJiSCost";
            this.Text = "算费测试工具";
            this.Load += new System.EventHandler(this.frmJiSCost_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cmb_ChargeType.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
