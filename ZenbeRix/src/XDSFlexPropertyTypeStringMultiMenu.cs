/*
 * Lets the user pick several values for one string property from a fixed menu and writes them out
 * as repeated XML elements. FromXML loads the base settings, a string size and a label-to-value
 * dictionary. CreateControls then builds a label, a drop-down of the labels, a list box and +/-
 * buttons on a panel, and moves the caller's vertical position down. The buttons move labels from
 * the drop-down selection into or out of the list box, and XMLFromControls maps each listed label
 * back to its value. DeleteControls removes and disposes what CreateControls made, so it must come
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeStringMultiMenu : XDSFlexPropertyTypeBase
    {
        public int m_iSize;
        /// <summary>
        /// Maps each menu label shown to the user to the value written to XML; labels are the keys,
        /// so each label appears once in the drop-down.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue;
        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ListBox m_listBox;
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;
        public ToolTip m_toolTip;

        /// <summary>
        /// Flags the property as a multi-valued menu. Controls stay null until CreateControls, and
        /// the dictionary starts empty so lookups work even if FromXML never fills it.
        /// </summary>
        public XDSFlexPropertyTypeStringMultiMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = true;
            m_bMenu = true;
            m_labelRT = null;
            m_comboBox = null;
            m_listBox = null;
            m_buttonAdd = null;
            m_buttonDelete = null;
            m_toolTip = null;

            m_iSize = 0;
            m_dictLabelValue = new Dictionary<string, string>();
        }
        /// <summary>
        /// The result comes from BasePropertiesFromXML alone. The size is read only when base
        /// parsing succeeds, and labels only when the size is positive; otherwise the dictionary
        /// keeps its earlier contents.
        /// </summary>
        public bool FromXML(XmlNode property_node)
        {
            bool bResult = BasePropertiesFromXML(property_node);
            if (bResult == true)
            {
                // dertermine string size
                m_iSize = XDSFlexProperty.SizeOfStringFromXML(property_node);
                if (m_iSize > 0)
                {
                    // dertermine menu labels
                    m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                    if (m_dictLabelValue.Count > 0)
                    {
                        bResult = true;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Emits one element per list box entry, in list order, named after the property. For
        /// example, name color with entries Red and Blue mapped to r and b gives
        /// &lt;color&gt;r&lt;/color&gt;&lt;color&gt;b&lt;/color&gt;. Entries missing from the
        /// dictionary are skipped. strXML is reset first so an empty or failed result carries no
        /// old text. Requires CreateControls to have run.
        /// </summary>
        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bResult = true;
            strXML = "";

            if (m_listBox.Items.Count > 0)
            {
                foreach (string strItem in m_listBox.Items)
                {
                    // get value of selected menu item
                    string strValue;
                    if (m_dictLabelValue.TryGetValue(strItem, out strValue))
                    {
                        // add value to xml string
                        string strPart = string.Format("<{0}>{1}</{0}>", m_strName, strValue);
                        strXML += strPart;
                    }
                } // foreach
            }
            else if (m_bRequired)
            {
                // empty required property - fail
                strError = string.Format("At least one value of property named '{0}' is required.", m_strLabel);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Appends the drop-down's current label; the same label can be added twice, which yields
        /// two identical XML elements.
        /// </summary>
        void buttonAdd_Click(object sender, EventArgs e)
        {
            // add new item to list box
            if (m_comboBox.SelectedItem != null)
            {
                m_listBox.Items.Add(m_comboBox.SelectedItem);
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, so the guard keeps RemoveAt from getting
        /// -1.
        /// </summary>
        void buttonDelete_Click(object sender, EventArgs e)
        {
            // delete selected item from list box
            if (m_listBox.SelectedIndex > -1)
            {
                m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Lays out two rows starting at iY: the label, drop-down and + button, then the list box
        /// with the - button beside it. iY grows by 28 plus the short margin after the first row,
        /// and by the list height plus the long margin after the second, so the next property
        /// starts below.
        /// </summary>
        public void CreateControls(ref Panel panel, ref int iY)
        {
            // create controls
            m_labelRT = new RichTextBox();
            m_comboBox = new ComboBox();
            m_listBox = new ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);

            // label1
            m_labelRT.BackColor = System.Drawing.SystemColors.Control;
            m_labelRT.BorderStyle = System.Windows.Forms.BorderStyle.None;
            m_labelRT.DetectUrls = false;
            m_labelRT.Enabled = false;
            m_labelRT.Location = new System.Drawing.Point(m_iLabelX, iY);
            m_labelRT.Multiline = false;
            m_labelRT.Name = "label1";
            m_labelRT.ReadOnly = true;
            m_labelRT.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            // The width leaves a 6-pixel gap before the control column; for example, a label at 10
            // and controls at 200 give 184.
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;
            if (m_bRequired == true)
            {
                m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }
            // SelectionColor applies to text appended after it, so the label is black and a
            // required property's trailing asterisk is red.
            m_labelRT.SelectionColor = System.Drawing.Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired == true)
            {
                m_labelRT.SelectionColor = System.Drawing.Color.Red;
                m_labelRT.AppendText(" *");
            }

            // comboBox1
            m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_comboBox.Name = "comboBox1";
            m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            m_comboBox.TabIndex = 1;
            foreach (KeyValuePair<string, string> pair in m_dictLabelValue)
            {
                m_comboBox.Items.Add(pair.Key); // add menu lables
            }

            // button2
            m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonAdd.FlatAppearance.BorderSize = 0;
            m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Placed 6 pixels right of the drop-down and raised 2 pixels to line up with it; the -
            // button below uses the same offsets beside the list box.
            m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonAdd.Name = "button2";
            m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            m_buttonAdd.TabIndex = 5;
            m_buttonAdd.Text = "+";
            m_buttonAdd.UseVisualStyleBackColor = true;
            m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

            iY += 28 + m_iShortMargin; // move below menu control

            // listBox1
            m_listBox.FormattingEnabled = true;
            m_listBox.ItemHeight = 20;
            m_listBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_listBox.Name = "listBox1";
            m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_listBox.TabIndex = 4;

            // button3
            m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonDelete.FlatAppearance.BorderSize = 0;
            m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonDelete.Name = "button3";
            m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            m_buttonDelete.TabIndex = 6;
            m_buttonDelete.Text = "-";
            m_buttonDelete.UseVisualStyleBackColor = true;
            m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

            iY += m_iMultiListBoxHeight + m_iLongMargin;

            // Must run after the drop-down is filled, since it selects an item by its index.
            SetDefault();

            // tool tips
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;

            m_toolTip.SetToolTip(m_comboBox, "Type: String Menu Multi");
        }

        /// <summary>
        /// Preselects in the drop-down the first label whose value equals the default. It does not
        /// add that label to the list box, so the default is written only after the user presses +.
        /// If nothing matches, the selection is left unchanged.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                foreach (KeyValuePair<string, string> pair in m_dictLabelValue)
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
        /// Removes the controls from the panel before disposing them, then nulls the fields. Each
        /// field is dereferenced, so CreateControls must have run first.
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
    } // class
} // namespace
