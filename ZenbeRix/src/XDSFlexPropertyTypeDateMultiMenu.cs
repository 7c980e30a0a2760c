/*
 * Builds a multi-value property whose choices come from a labelled menu, and reads the choices
 * back out. FromXML fills m_dictLabelValue with label-to-value pairs. CreateControls places a
 * label, a drop-down of those labels, + and - buttons and a list box on the caller's panel. The
 * user picks a label and presses + to copy it into the list, and - removes the selected entry.
 * XMLFromControls maps the listed labels back to values. CreateControls must run before
 * XMLFromControls, SetDefault or DeleteControls, because they use the control fields without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeDateMultiMenu : XDSFlexPropertyTypeBase
    {
        /// <summary>
        /// Maps each label shown to the user to the value written to XML; the list box holds only
        /// labels, so this map is the only way back to values.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue;

        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ListBox m_listBox;
        public ToolTip m_toolTip;
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;

        public XDSFlexPropertyTypeDateMultiMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = true;
            m_bMenu = true;

            m_dictLabelValue = new Dictionary<string, string>();

            m_labelRT = null;
            m_comboBox = null;
            m_listBox = null;
            m_buttonAdd = null;
            m_buttonDelete = null;
            m_toolTip = null;
        }

        /// <summary>
        /// The menu is loaded only after the shared settings succeed, and the result is always that
        /// of BasePropertiesFromXML; the menu count does not change it.
        /// </summary>
        public Boolean FromXML(XmlNode property_node)
        {
            Boolean bSuccess = BasePropertiesFromXML(property_node);
            if (bSuccess)
            {
                m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                if (m_dictLabelValue.Count > 0)
                {
                    bSuccess = true;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Emits one element per list entry, in list order, named m_strName and holding that
        /// label's mapped value; entries labelled A then B with values 1 and 2 give
        /// "&lt;p&gt;1&lt;/p&gt;&lt;p&gt;2&lt;/p&gt;" for name "p". Labels missing from the map are
        /// skipped. An empty list gives an empty string and fails with a message only when the
        /// property is required.
        /// </summary>
        public Boolean XMLFromControls(ref String strXML, ref String strError)
        {
            Boolean bSuccess = true;

            strXML = "";
            if (m_listBox.Items.Count > 0)
            {
                foreach (String strItem in m_listBox.Items)
                {
                    String strValue;
                    if (m_dictLabelValue.TryGetValue(strItem, out strValue))
                    {
                        String strT = String.Format("<{0}>{1}</{0}>", m_strName, strValue);
                        strXML = strXML + strT;
                    }
                }
            }
            else
            {
                if (m_bRequired)
                {
                    strError = string.Format("At least one value of property named '{0}' is required.", m_strLabel);
                    bSuccess = false;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Copies the drop-down's current label into the list without checking for duplicates, so
        /// adding a label twice writes it twice; with nothing selected the click does nothing.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (m_comboBox.SelectedItem != null)
            {
                m_listBox.Items.Add(m_comboBox.SelectedItem);
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when no entry is selected, so the click is then ignored.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (m_listBox.SelectedIndex > -1)
            {
                m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Lays controls out from the caller's running vertical position iY and advances it past
        /// the rows used, so the next property starts below; from iY 100, the drop-down row moves
        /// it to 128 plus m_iShortMargin.
        /// </summary>
        public void CreateControls(ref Panel panel, ref Int32 iY)
        {
            m_labelRT = new RichTextBox();
            m_comboBox = new System.Windows.Forms.ComboBox();
            m_listBox = new System.Windows.Forms.ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);
            //
            // m_labelRT
            //
            m_labelRT.BackColor = SystemColors.Control;
            m_labelRT.BorderStyle = BorderStyle.None;
            m_labelRT.DetectUrls = false;
            m_labelRT.Enabled = false;
            m_labelRT.Location = new System.Drawing.Point(m_iLabelX, iY);
            m_labelRT.Multiline = false;
            m_labelRT.Name = "label1";
            m_labelRT.ReadOnly = true;
            m_labelRT.ScrollBars = RichTextBoxScrollBars.None;
            // Leaves a 6-pixel gap before the control column; with m_iLabelX 10 and m_iControlX
            // 160 the label is 144 wide.
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;
            // The bold font is set before any text is appended so the whole label, marker
            // included, takes it.
            if (m_bRequired)
            {
                m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }
            // SelectionColor applies to text appended after it, so the label is black and the " *"
            // marker for required properties is red.
            m_labelRT.SelectionColor = Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired)
            {
                m_labelRT.SelectionColor = Color.Red;
                m_labelRT.AppendText(" *");
            }
            //
            // m_comboBox
            //
            m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // The drop-down list style set above forbids typed text, so only menu labels can be
            // chosen.
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_comboBox.Name = "comboBox1";
            m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            m_comboBox.TabIndex = 1;

            // SetDefault later finds its selection by index among these labels.
            foreach (var pair in m_dictLabelValue)
            {
                m_comboBox.Items.Add(pair.Key);
            }
            //
            // m_buttonAdd
            //
            m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonAdd.FlatStyle = FlatStyle.Flat;
            m_buttonAdd.FlatAppearance.BorderSize = 0;
            m_buttonAdd.Font = new Font("Microsoft Sans Serif", 11.0f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            // Places + 6 pixels right of the drop-down and 2 pixels higher, level with that row.
            m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonAdd.Name = "button2";
            m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            m_buttonAdd.TabIndex = 5;
            m_buttonAdd.Text = "+";
            m_buttonAdd.UseVisualStyleBackColor = true;
            m_buttonAdd.Click += new EventHandler(buttonAdd_Click);
            iY = iY + 28;
            iY = iY + m_iShortMargin;
            //
            // m_listBox
            //
            m_listBox.FormattingEnabled = true;
            m_listBox.ItemHeight = 20;
            m_listBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_listBox.Name = "listBox1";
            m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_listBox.TabIndex = 4;
            //
            // m_buttonDelete
            //
            m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonDelete.FlatStyle = FlatStyle.Flat;
            m_buttonDelete.FlatAppearance.BorderSize = 0;
            m_buttonDelete.Font = new Font("Microsoft Sans Serif", 12.0f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonDelete.Name = "button3";
            m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            m_buttonDelete.TabIndex = 6;
            m_buttonDelete.Text = "-";
            m_buttonDelete.UseVisualStyleBackColor = true;
            m_buttonDelete.Click += new EventHandler(buttonDelete_Click);
            // Moves iY past the list box and the long margin.
            iY = iY + m_iMultiListBoxHeight;
            iY = iY + m_iLongMargin;

            // Runs after the drop-down is filled, because it selects by looking up a label's index
            // there.
            SetDefault();
            //
            // toolTip
            //
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(m_comboBox, "Type: Date Menu Multi");
        }

        /// <summary>
        /// Selects the label of the first menu entry whose value, not label, equals m_strDefault.
        /// It does not add that label to the list, so the user still presses + to keep it. An empty
        /// default or no match leaves the selection as it was.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                foreach (var pair in m_dictLabelValue)
                {
                    if (pair.Value == m_strDefault)
                    {
                        m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(pair.Key);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches and disposes every control made by CreateControls, tool tip included, and
        /// clears the fields, so it can run only once after each CreateControls.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_comboBox);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);

            m_labelRT.Dispose();
            m_labelRT = null;
            m_comboBox.Dispose();
            m_comboBox = null;
            m_listBox.Dispose();
            m_listBox = null;
            m_buttonAdd.Dispose();
            m_buttonAdd = null;
            m_buttonDelete.Dispose();
            m_buttonDelete = null;
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
