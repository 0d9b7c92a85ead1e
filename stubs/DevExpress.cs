// Stand-in for the DevExpress ComboBoxEdit (a commercial control library that can't be had here):
// a plain ComboBox with the Properties that the forms set.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; }
    }

    public class RepositoryItemComboBox : ISupportInitialize
    {
        readonly ComboBox owner;

        public RepositoryItemComboBox(ComboBox owner)
        {
            this.owner = owner;
        }

        public ComboBox.ObjectCollection Items => owner.Items;
        public List<Controls.EditorButton> Buttons { get; } = new List<Controls.EditorButton>();

        /// <summary>HideTextEditor makes it a drop-down list.</summary>
        public Controls.TextEditStyles TextEditStyle
        {
            set { owner.DropDownStyle = value == Controls.TextEditStyles.HideTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public enum TextEditStyles { Standard, HideTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { }
    }
}
