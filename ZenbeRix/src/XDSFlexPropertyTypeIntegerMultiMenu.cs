/*
 * Lets a user build a list of integer choices for one property from a fixed menu: a drop-down with
 * an add button above a list box with a delete button, on a WinForms panel. FromXML reads the base
 * fields, optional integer bounds, and a label-to-value dictionary whose values must all parse as
 * integers. CreateControls fills the drop-down with the labels, and the add handler copies the
 * chosen label into the list. XMLFromControls maps each listed label back to its value. The
 * dictionary is first assigned in FromXML, so FromXML has to reach that point before
 * CreateControls runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeIntegerMultiMenu : XDSFlexPropertyTypeBase
    {
        // Minimum value
        public Int32 m_iMin;

        // Maximum value
        public Int32 m_iMax;


        // Dictionary to hold menu values.
        // Label - value
        public Dictionary<string, string> m_dictLabelValue;

        // Controls

        // Label RichTextBox
        public RichTextBox m_labelRT;

        // ComboBox
        public ComboBox m_comboBox;

        // ListBox
        public ListBox m_listBox;

        // Tool tip
        public ToolTip m_toolTip;

        // Buttons
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;

        public XDSFlexPropertyTypeIntegerMultiMenu(string strPropertyClass)
        {
            // This property type enumeration.
            m_strPropertyClass = strPropertyClass;

            // Property is a multi type.
            m_bMulti = true;

            // Property is a menu type.
            m_bMenu = true;

            // Controls.
            m_labelRT = null;
            m_comboBox = null;
            m_listBox = null;
            m_toolTip = null;
            m_buttonAdd = null;
            m_buttonDelete = null;

            // Min and Max values.
            m_iMin = Int32.MinValue;
            // Without bounds in the XML, the whole Int32 range applies.
            m_iMax = Int32.MaxValue;
        }


        public Boolean FromXML(XmlNode property_node)
        {
            Boolean bRV = BasePropertiesFromXML(property_node);

            // Do derived class specific parsing.
            if(bRV == true)
            {
                // Min And Max.
                string strMin = "";
                string strMax = "";
                // A bound that is present must parse as an Int32 in the current culture, or
                // FromXML returns false at once, before the menu is read; TryParse sets that field
                // to 0 in that case. An empty bound keeps its default.
                if( XDSFlexProperty.MinMaxStringsFromXML(property_node, ref strMin, ref strMax) == true)
                {
                    if (strMin.Length > 0)
                    {
                        if (Int32.TryParse(strMin, out m_iMin) == false) return false;
                    }
                    if (strMax.Length > 0)
                    {
                        if (Int32.TryParse(strMax, out m_iMax) == false) return false;
                    }
                }


                // Menu Entries
                m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                // Checks every menu value and stops at the first that is not an Int32, so {"Low":
                // "1", "High": "x"} makes the result false. An empty menu passes, and the values
                // stay strings for output.
                if(m_dictLabelValue.Count > 0)
                {
                    foreach(KeyValuePair<string, string> labelValue in m_dictLabelValue)
                    {
                        int iValue = 0;
                        if(Int32.TryParse(labelValue.Value, out iValue) == false)
                        {
                            // Malformed XDSFlexData.xml
                            bRV = false;
                            break;
                        }
                    }
                }
            }

            return bRV;
        }


        /// <summary>
        /// Each listed label is turned back into its value through the dictionary and written
        /// verbatim, in list order, so listing "Low" twice gives
        /// &lt;name&gt;1&lt;/name&gt;&lt;name&gt;1&lt;/name&gt;. A label missing from the
        /// dictionary is skipped.
        /// </summary>
        public Boolean XMLFromControls(ref string strXML, ref string strError)
        {
            // First, did we have a valid collection before control initialization?
            Boolean bRV = true;

            // XML Element.
            strXML = "";

            // Were any items added to the multi list?
            if (m_listBox.Items.Count > 0)
            {
                foreach(string strItem in m_listBox.Items)
                {
                    // Convert label to value.
                    string strVal = "";
                    if (m_dictLabelValue.TryGetValue(strItem, out strVal) == true)
                    {
                        // String.
                        string strElement = string.Format(
                            "<{0}>{1}</{0}>",
                            m_strName,
                            strVal);

                        // Concatenate.
                        strXML += strElement;
                    }
                }
            }
            else if(m_bRequired == true)
            {
                // Only a required property with an empty list fails; a choice left in the
                // drop-down without pressing Add is not saved.
                strError = string.Format("At least one value of property named '{0}' is required.",
                    m_strLabel);
                bRV = false;
            }

            return bRV;
        }


        // Event: Add Clicked.
        private void buttonAdd_Click(System.Object sender, System.EventArgs e)
        {
            // Adds the chosen label itself, not its value, and the same label can be added any
            // number of times.
            if (m_comboBox.SelectedItem != null)
            {
                m_listBox.Items.Add(m_comboBox.SelectedItem);
            }
        }

        // Event: Delete Clicked.
        private void buttonDelete_Click(System.Object sender, System.EventArgs e)
        {
            // Does nothing when no item is selected.
            if (m_listBox.SelectedIndex > -1)
            {
                m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Lays out two rows from iY: the drop-down with the add button, then, after the short
        /// margin, the list with the delete button. iY ends advanced by 28 + short margin + list
        /// height + long margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            m_labelRT = new System.Windows.Forms.RichTextBox();
            m_comboBox = new System.Windows.Forms.ComboBox();
            m_listBox = new System.Windows.Forms.ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            // Add to panel.
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);

            // label1.
            m_labelRT.BackColor = SystemColors.Control;
            m_labelRT.BorderStyle = BorderStyle.None;
            m_labelRT.DetectUrls = false;
            m_labelRT.Enabled = false;
            m_labelRT.Location = new System.Drawing.Point(m_iLabelX, iY);
            m_labelRT.Multiline = false;
            m_labelRT.Name = "label1";
            m_labelRT.ReadOnly = true;
            m_labelRT.ScrollBars = RichTextBoxScrollBars.None;
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;
            if (m_bRequired == true)
            {
                m_labelRT.Font = new System.Drawing.Font(
                    Control.DefaultFont, System.Drawing.FontStyle.Bold);
            }
            // Setting SelectionColor before each AppendText gives a black label and, for a
            // required property, a red " *" in bold.
            m_labelRT.SelectionColor = System.Drawing.Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired == true)
            {
                m_labelRT.SelectionColor = System.Drawing.Color.Red;
                m_labelRT.AppendText(" *");
            }

            // comboBox1.
            // 
            m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // DropDownList keeps the selection to menu labels, so every listed item maps back
            // through the dictionary.
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_comboBox.Name = "comboBox1";
            m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            m_comboBox.TabIndex = 1;

            // Fill combobox with menu entries.
            foreach(KeyValuePair<string, string> labelValue in m_dictLabelValue)
            {
                // Labels appear in the dictionary's enumeration order, and each appears once
                // because labels are keys.
                m_comboBox.Items.Add(labelValue.Key);
            }


            // button2.
            // 
            m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonAdd.FlatAppearance.BorderSize = 0;
            m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Each button sits 6 pixels right of the input column and 2 pixels above its row.
            m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonAdd.Name = "button2";
            m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            m_buttonAdd.TabIndex = 5;
            m_buttonAdd.Text = "+";
            m_buttonAdd.UseVisualStyleBackColor = true;
            m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // The drop-down row is 28 pixels high, two more than a numeric row.
            iY += 28;

            iY += m_iShortMargin;


            // listBox1.
            // 
            m_listBox.FormattingEnabled = true;
            m_listBox.ItemHeight = 20;
            m_listBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_listBox.Name = "listBox1";
            m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_listBox.TabIndex = 4;

            // button3.
            // 
            m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonDelete.FlatAppearance.BorderSize = 0;
            m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonDelete.Name = "button3";
            m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            m_buttonDelete.TabIndex = 6;
            m_buttonDelete.Text = "-";
            m_buttonDelete.UseVisualStyleBackColor = true;
            m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            iY += m_iMultiListBoxHeight;


            // Long margin.
            iY += m_iLongMargin;


            // Set default value if present.
            SetDefault();


            // Tool tip.
            m_toolTip = new ToolTip();

            // Set up the delays for the ToolTip.
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            // Force the ToolTip text to be displayed whether or not the form is active.
            m_toolTip.ShowAlways = true;

            // Set up the ToolTip text for the combo box.
            m_toolTip.SetToolTip(m_comboBox, "Type: Integer Menu Multi");
        }


        /// <summary>
        /// Selects in the drop-down the first label whose value equals the default by exact string
        /// comparison, so "01" does not match "1". Nothing is added to the list, so the default is
        /// saved only if the user presses Add.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                // Convert value to label.
                foreach(KeyValuePair<string, string> labelValue in m_dictLabelValue)
                {
                    if (labelValue.Value == m_strDefault)
                    {
                        // IndexOf finds the label among the items that CreateControls filled from
                        // the same keys just before.
                        m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(labelValue.Key);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Must follow CreateControls; it removes all five controls, disposes them and the tooltip,
        /// and nulls the fields.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            // Remove from panel.
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_comboBox);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);

            // Dispose of any controls.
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
