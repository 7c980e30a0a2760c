/*
 * Describes one property whose values are picked from a labelled menu and may be repeated, and
 * keeps floating-point bounds and a scale beside the menu. FromXML reads the base properties,
 * widens the scale to the longest fractional part found in the min and max strings, and loads the
 * label-to-value map. CreateControls then builds a label, a drop-down of labels, a list of picked
 * labels and +/- buttons, and applies any default. The buttons move labels from the drop-down into
 * the list, and XMLFromControls turns that list back into one element per picked value.
 * DeleteControls removes and disposes what CreateControls made.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Net.Http;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeFloatMultiMenu : XDSFlexPropertyTypeBase
    {
        // variables
        public double m_dblMin;
        /// <summary>
        /// Bounds start at plus or minus about 1e20 from the constructor and are replaced by any
        /// min or max string found in the XML.
        /// </summary>
        public double m_dblMax;
        public int m_iPrecision;
        /// <summary>
        /// Digits after the decimal point; m_iPrecision is kept at 20 more than this, both in the
        /// constructor and whenever FromXML raises the scale.
        /// </summary>
        public int m_iScale;
        /// <summary>
        /// Maps each label shown in the drop-down and list to the value string written to XML;
        /// labels are the keys, so each label appears once.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue;
        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ListBox m_listBox;
        public ToolTip m_toolTip;
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;

        // constructor
        public XDSFlexPropertyTypeFloatMultiMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = true;
            m_bMenu = true;
            m_labelRT = null;
            m_comboBox = null;
            m_listBox = null;
            m_toolTip = null;
            m_buttonAdd = null;
            m_buttonDelete = null;
            m_iScale = 2;
            m_iPrecision = 20 + m_iScale;
            // With scale 2 and precision 22, the maximum is (10^22 - 1) / 10^2, which as a double
            // comes out at about 1e20, and the minimum is its negation.
            m_dblMax = Math.Pow(10, m_iPrecision);
            m_dblMax = m_dblMax - 1;
            m_dblMax = m_dblMax / Math.Pow(10, m_iScale);
            m_dblMin = m_dblMax * -1;
            m_dictLabelValue = new Dictionary<string, string>();
        }
        
        // initialize variables
        public bool FromXML(XmlNode property_node)
        {
            // inherit base class members
            bool bSuccess = BasePropertiesFromXML(property_node);

            // Nothing below runs if the base properties fail to load, so the bounds, scale and
            // menu keep their constructor values.
            if (bSuccess)
            {
                // local varaibles
                string strMin = "";
                string strMax = "";

                // Get data from XML
                if (XDSFlexProperty.MinMaxStringsFromXML(property_node, ref strMin, ref strMax))
                {
                    // Counts every character after the first '.', so "-0.125" gives 3, which
                    // raises the scale from 2 to 3 and the precision to 23, while "5" gives 0 and
                    // leaves both unchanged.
                    if (strMin.Length > 0)
                    {
                        // Determine number of decmial places
                        int iDecimals = 0;
                        bool bGotDecimal = false;
                        for (int i = 0; i < strMin.Length; i++)
                        {
                            if (bGotDecimal)
                            {
                                iDecimals++;
                            }
                            if (strMin[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }

                        // Adjust scale if greater
                        if (iDecimals > m_iScale)
                        {
                            m_iScale = iDecimals;
                            m_iPrecision = 20 + m_iScale;
                        }
                        // set min value
                        m_dblMin = double.Parse(strMin, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // The same count runs on the max string, and because the scale only ever
                    // grows, a min of "0.5" and a max of "99.125" end with scale 3; double.Parse
                    // uses the invariant culture, so '.' is the separator whatever the machine's
                    // locale.
                    if (strMax.Length > 0)
                    {
                        // Determine number of decimal places
                        int iDecimals = 0;
                        bool bGotDecimal = false;
                        for (int i = 0; i < strMax.Length; i++)
                        {
                            if (bGotDecimal)
                            {
                                iDecimals++;
                            }
                            if (strMax[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }

                        // Adjust scale if greater
                        if (iDecimals > m_iScale)
                        {
                            m_iScale = iDecimals;
                            m_iPrecision = 20 + m_iScale;
                        }
                        // set max value
                        m_dblMax = double.Parse(strMax, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                // Get Menu value and label data
                m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                // Menu entries are loaded whenever the base properties parsed, whether or not min
                // and max were present; an empty map leaves the result as it was.
                if (m_dictLabelValue.Count > 0)
                {
                    bSuccess = true;
                }
            }
            return bSuccess;
        }
        /// <summary>
        /// Emits one element per list entry, in list order, each named after the property and
        /// holding the value mapped to the entry's label; an entry whose label is not a key is
        /// skipped. For name "w" with "Low" listed twice and mapped to "0.5", the result is
        /// "&lt;w&gt;0.5&lt;/w&gt;&lt;w&gt;0.5&lt;/w&gt;". An empty list fails only when the
        /// property is required, and strError is set only in that case.
        /// </summary>
        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // get values of the items in the list
            if (m_listBox.Items.Count > 0)
            {
                foreach (string item in m_listBox.Items)
                {
                    string strValue;
                    // List entries are the labels copied from the drop-down, so the lookup turns
                    // each one back into its value.
                    if (m_dictLabelValue.TryGetValue(item, out strValue))
                    {
                        string strTemp = string.Format("<{0}>{1}</{0}>", m_strName, strValue);
                        strXML += strTemp;
                    }
                }
            }
            else
            {
                // Fail if required and no value
                if (m_bRequired)
                {
                    strError = string.Format("At least one value of property named '{0}' is required.", m_strLabel);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Copies the drop-down's current label into the list; the same label can be added more
        /// than once, and nothing happens when no label is selected.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (m_comboBox.SelectedItem != null)
            {
                m_listBox.Items.Add(m_comboBox.SelectedItem);
            }
        }

        /// <summary>
        /// Removes only the selected list entry; with nothing selected the index is -1 and the list
        /// is left alone.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (m_listBox.SelectedIndex > -1)
            {
                m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
            }
        }

        // create the field with its label
        public void CreateControls(ref Panel panel, ref int iY)
        {
            // create control
            m_labelRT = new RichTextBox();
            // The controls are stacked from iY downward, and iY is advanced past them so the
            // caller can place the next property beneath.
            m_comboBox = new ComboBox();
            m_listBox = new ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();
            // add control to panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);
            // 
            // label
            // 
            m_labelRT.BackColor = System.Drawing.SystemColors.Control;
            m_labelRT.BorderStyle = System.Windows.Forms.BorderStyle.None;
            m_labelRT.DetectUrls = false;
            m_labelRT.Enabled = false;
            m_labelRT.Location = new System.Drawing.Point(m_iLabelX, iY);
            m_labelRT.Multiline = false;
            m_labelRT.Name = "label1";
            m_labelRT.ReadOnly = true;
            m_labelRT.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            // The label fills the space from m_iLabelX up to 6 px short of the control column.
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;
            // bold label if required
            if (m_bRequired)
            {
                m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }
            // Display name in rich text box
            m_labelRT.SelectionColor = System.Drawing.Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired)
            {
                // The colour is set on the selection at the end of the text, so the appended " *"
                // shows red while the label before it stays black.
                m_labelRT.SelectionColor = System.Drawing.Color.Red;
                m_labelRT.AppendText(" *");
            }
            // 
            // comboBox
            // 
            m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_comboBox.Name = "comboBox1";
            m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            m_comboBox.TabIndex = 1;
            // add menu items to list
            foreach (KeyValuePair<string, string> item in m_dictLabelValue)
            {
                // The drop-down is a DropDownList, so the user can only pick one of these keys, in
                // dictionary enumeration order; the values stay in m_dictLabelValue and reach XML
                // only through the lookup.
                m_comboBox.Items.Add(item.Key);
            }
            // 
            // button2
            // 
            this.m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonAdd.FlatAppearance.BorderSize = 0;
            this.m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // The + button sits 6 px to the right of the drop-down and 2 px higher, so that it
            // lines up with the drop-down row.
            this.m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            this.m_buttonAdd.Name = "button2";
            this.m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            this.m_buttonAdd.TabIndex = 5;
            this.m_buttonAdd.Text = "+";
            this.m_buttonAdd.UseVisualStyleBackColor = true;
            this.m_buttonAdd.Click += new System.EventHandler(buttonAdd_Click);
            // adjust y location of rest of controls
            iY += 24 + 4;
            // The drop-down row takes 24 + 4 = 28 px, and the short margin is added to that before
            // the list starts.
            iY += m_iShortMargin;
            // 
            // listBox
            // 
            m_listBox.FormattingEnabled = true;
            m_listBox.ItemHeight = 20;
            m_listBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_listBox.Name = "listBox1";
            m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_listBox.TabIndex = 4;
            // 
            // button3
            // 
            this.m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.m_buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonDelete.FlatAppearance.BorderSize = 0;
            this.m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // The - button lines up with the top of the list, in the same column as the + button.
            this.m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            this.m_buttonDelete.Name = "button3";
            this.m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            this.m_buttonDelete.TabIndex = 6;
            this.m_buttonDelete.Text = "-";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new System.EventHandler(buttonDelete_Click);
            // adjust y location for next controls
            iY += m_iMultiListBoxHeight;
            // In total the property takes 28 px + short margin + list height + long margin of
            // vertical space.
            iY += m_iLongMargin;
            // set control to default value if any
            SetDefault();

            // tooltip
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            // The tooltip is attached to the drop-down only.
            m_toolTip.SetToolTip(m_comboBox, "Type: Float Menu Multi");
        }
        // set to default value
        public void SetDefault()
        {
            // Selects in the drop-down the first label, in dictionary order, whose value equals
            // the default exactly, using an ordinal string comparison, so "1.0" does not match
            // "1"; the list of picked values stays empty. This needs the drop-down already filled,
            // which is why CreateControls calls it after adding the labels.
            if ((m_strDefault != null) && (m_strDefault.Length > 0))
            {
                foreach (KeyValuePair<string, string> item in m_dictLabelValue)
                {
                    if (item.Value == m_strDefault)
                    {
                        m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(item.Key);
                        break;
                    }
                }
            }
        }
        // Dispose of the created controls
        public void DeleteControls(ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            // This must follow CreateControls: every control field, the tooltip included, is
            // disposed and then set to null.
            panel.Controls.Remove(m_comboBox);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);
            // destruct controls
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
            // The tooltip was never added to the panel, so it is only disposed.
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
