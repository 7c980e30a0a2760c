/*
 * Describes one whole-number property chosen from a labelled single-choice menu. FromXML loads the
 * base properties, any min and max, and the label-to-value map, and checks that every value is a
 * valid long. CreateControls lists the labels in a drop-down and preselects the one whose value
 * matches the default. XMLFromControls maps the chosen label back to its value as a single
 * element, and DeleteControls disposes the controls.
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
    public class XDSFlexPropertyTypeLongMenu : XDSFlexPropertyTypeBase
    {
        // variables
        public long m_lMin;
        public long m_lMax;
        /// <summary>
        /// Maps each label shown in the drop-down to the long value, kept as a string, that is
        /// written to XML.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue;
        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ToolTip m_toolTip;

        // constructor
        public XDSFlexPropertyTypeLongMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = false;
            m_bMenu = true;
            m_labelRT = null;
            m_comboBox = null;
            m_toolTip = null;
            m_lMin = long.MinValue;
            m_lMax = long.MaxValue;
            m_dictLabelValue = new Dictionary<string, string>();
        }
        
        // initialize variables
        public bool FromXML(XmlNode property_node)
        {
            // inherit base class members
            bool bSuccess = BasePropertiesFromXML(property_node);

            if (bSuccess)
            {
                // local varaibles
                string strMin = "";
                string strMax = "";

                // Get data from XML
                if (XDSFlexProperty.MinMaxStringsFromXML(property_node, ref strMin, ref strMax))
                {
                    // A min or max that fails to parse makes the load return false at once, before
                    // the menu is read.
                    if (strMin.Length > 0)
                    {
                        if (!long.TryParse(strMin, out m_lMin)) return false;
                    }

                    if (strMax.Length > 0)
                    {
                        if (!long.TryParse(strMax, out m_lMax)) return false;
                    }
                }
                // Get Menu value and label data
                m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                // Every menu value must parse as a long; the first one that fails, such as "abc"
                // or "2.5", sets the result to false and stops the check. An empty menu leaves the
                // result from the base load unchanged.
                if (m_dictLabelValue.Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in m_dictLabelValue)
                    {
                        long lValue = 0;
                        if (!long.TryParse(item.Value, out lValue))
                        {
                            bSuccess = false;
                            break;
                        }
                    }
                }
            }
            return bSuccess;
        }
        /// <summary>
        /// Writes one element holding the value mapped to the selected label; with no selection it
        /// fails only when the property is required, and otherwise returns true with empty XML.
        /// </summary>
        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // get value based on selection in the menu
            if (m_comboBox.SelectedItem != null)
            {
                string strComboBoxText = m_comboBox.SelectedItem.ToString();
                string strValue;
                // Because the drop-down holds only keys from this map, a selected label always
                // finds its value here.
                if (m_dictLabelValue.TryGetValue(strComboBoxText, out strValue))
                {
                    strXML = string.Format("<{0}>{1}</{0}>", m_strName, strValue);
                }
            }
            else
            {
                // Fail if required and no value
                if (m_bRequired)
                {
                    strError = string.Format("Setting the value of property named '{0}' is required.", m_strLabel);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        // create the field with its label
        public void CreateControls(ref Panel panel, ref int iY)
        {
            // create control
            m_labelRT = new RichTextBox();
            m_comboBox = new ComboBox();
            // add control to panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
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
                // The drop-down is a DropDownList, so only these labels, in dictionary enumeration
                // order, can be chosen.
                m_comboBox.Items.Add(item.Key);
            }
            // adjust y location of rest of controls
            iY += 28;
            // The row takes 28 px plus the long margin.
            iY += m_iLongMargin;

            // set control to default value if any
            SetDefault();

            // tooltip
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(m_comboBox, "Type: Long Menu");
        }
        // set to default value
        public void SetDefault()
        {
            // Selects the first label, in dictionary order, whose value string equals the default
            // exactly, so "07" does not match "7"; if nothing matches, the drop-down stays
            // unselected. This needs the drop-down already filled, which is why CreateControls
            // calls it last.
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
            // This must follow CreateControls: the label, the drop-down and the tooltip are
            // disposed and then set to null.
            panel.Controls.Remove(m_comboBox);
            // destruct controls
            m_labelRT.Dispose();
            m_labelRT = null;
            m_comboBox.Dispose();
            m_comboBox = null;
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
