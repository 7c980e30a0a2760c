/*
 * Lets a user pick one floating-point value from a fixed menu, shown as a label and a drop-down
 * list on a WinForms panel. FromXML reads the base fields, the optional bounds with the same scale
 * rule as the plain float type, and a label-to-value dictionary of menu entries. CreateControls
 * fills the list with the labels and preselects the default, and XMLFromControls maps the chosen
 * label back to its value and writes it as one element. All three share the dictionary, so FromXML
 * runs before CreateControls, and DeleteControls only after it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeFloatMenu : XDSFlexPropertyTypeBase
    {
        // Minimum value
        public double m_dblMin;

        // Maximum value
        public double m_dblMax;


        // Precision value
        public Int32 m_iPrecision;

        // Scale value
        public Int32 m_iScale;


        // Dictionary to hold menu values.
        // Label - value
        public Dictionary<string, string> m_dictLabelValue;

        // Controls

        // Label RichTextBox
        public RichTextBox m_labelRT;

        // ComboBox
        public ComboBox m_comboBox;

        // Tool tip
        public ToolTip m_toolTip;

        public XDSFlexPropertyTypeFloatMenu(string strPropertyClass)
        {
            // This property type enumeration.
            m_strPropertyClass = strPropertyClass;

            // Property is a multi type.
            m_bMulti = false;

            // Property is a menu type.
            m_bMenu = true;

            // Controls.
            m_labelRT = null;
            m_comboBox = null;
            m_toolTip = null;

            // Minimum and maximum values.
            // Set defaults.
            m_iScale = 2;
            // These are the same defaults as the plain float type: scale 2, precision 22, and
            // bounds of about ±1e20.
            m_iPrecision = 20 + m_iScale; //18,2,NoCommas,NoTrailing->0.2
            double dblPrecision = Math.Pow(10, m_iPrecision);
            dblPrecision -= 1;
            m_dblMax = dblPrecision / Math.Pow(10, m_iScale);
            m_dblMin = m_dblMax * -1;

            // Dictionary to hold label value pairs.
            m_dictLabelValue = new Dictionary<string, string>();
        }

        public Boolean FromXML(XmlNode property_node)
        {
            // Bounds and menu entries are read only when the base fields parse. The result is
            // always the base result, since the menu count check below can only set true again.
            Boolean bRV = BasePropertiesFromXML(property_node);

            // Do derived class specific parsing.
            if (bRV == true)
            {
                // Min And Max.
                string strMin = "";
                string strMax = "";

                if (XDSFlexProperty.MinMaxStringsFromXML(property_node, ref strMin, ref strMax) == true)
                {
                    // A bound's digits after the first '.' can raise the scale; for example,
                    // "2.125" makes it 3. A bound left empty keeps its default.
                    if (strMin.Length > 0)
                    {
                        // Determine the scale.
                        Int32 iScale = 0;
                        Boolean bGotDecimal = false;
                        for (int i = 0; i < strMin.Length; i++)
                        {
                            if (bGotDecimal == true)
                            {
                                iScale += 1;
                            }
                            if (strMin[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }
                        if (iScale > m_iScale)
                        {
                            m_iScale = iScale;
                            m_iPrecision = 20 + m_iScale;
                        }

                        // Parsed with the invariant culture; double.Parse throws on text that is
                        // not a number.
                        m_dblMin = double.Parse(strMin, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (strMax.Length > 0)
                    {
                        // Determine the scale.
                        Int32 iScale = 0;
                        Boolean bGotDecimal = false;
                        for (int i = 0; i < strMax.Length; i++)
                        {
                            if (bGotDecimal == true)
                            {
                                iScale += 1;
                            }
                            if (strMax[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }
                        if (iScale > m_iScale)
                        {
                            m_iScale = iScale;
                            m_iPrecision = 20 + m_iScale;
                        }

                        m_dblMax = double.Parse(strMax, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                // Menu Entries
                m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                // The parsed entries replace the empty dictionary from the constructor. If the
                // base parse fails, the dictionary stays empty and CreateControls shows an empty
                // list. Labels are the keys, so each label appears once.
                if (m_dictLabelValue.Count > 0)
                {
                    bRV = true;
                }
            }

            return bRV;
        }


        public Boolean XMLFromControls(ref string strXML, ref string strError)
        {
            Boolean bRV = true;

            // XML Element.
            strXML = "";
            // With a DropDownList, SelectedItem is one of the labels, or null when nothing has
            // been chosen.
            if (m_comboBox.SelectedItem != null)
            {
                // Get selected label.
                string strLabel = m_comboBox.SelectedItem.ToString();

                // Convert label to value.
                string strVal = "";
                // The stored value string is written as it stands, not reformatted to the scale,
                // so a menu {"Half": "0.5"} with Half chosen yields <name>0.5</name>. A label
                // missing from the dictionary leaves strXML empty yet returns true.
                if (m_dictLabelValue.TryGetValue(strLabel, out strVal) == true)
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
            else if (m_bRequired == true)
            {
                // Only a required property with nothing chosen fails, and only then is strError
                // set.
                strError = string.Format("Setting the value of property named '{0}' is required.",
                    m_strLabel);
                bRV = false;
            }
            return bRV;
        }


        /// <summary>
        /// Places the label and the drop-down at row iY and advances iY by 28 plus the long margin
        /// for the next property.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            m_labelRT = new System.Windows.Forms.RichTextBox();
            m_comboBox = new System.Windows.Forms.ComboBox();

            // Add to panel.
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);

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
            // Setting SelectionColor before each append gives a black label and, for a required
            // property, a red " *".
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
            // DropDownList stops free typing, so the selection can only be a menu label that maps
            // back through the dictionary.
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_comboBox.Name = "comboBox1";
            m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            m_comboBox.TabIndex = 1;

            // Fill combobox with menu entries.
            foreach (KeyValuePair<string, string> labelValue in m_dictLabelValue)
            {
                // Labels appear in the dictionary's enumeration order.
                m_comboBox.Items.Add(labelValue.Key);
            }
            // The drop-down row is 28 pixels high, two more than a numeric row.
            iY += 28;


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
            m_toolTip.SetToolTip(m_comboBox, "Type: Float Menu");
        }


        /// <summary>
        /// Finds the first entry whose value equals the default by exact string comparison, so a
        /// default of "0.50" does not match a value "0.5". With no match, nothing is selected.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                // Convert value to label.
                foreach (KeyValuePair<string, string> labelValue in m_dictLabelValue)
                {
                    if (labelValue.Value == m_strDefault)
                    {
                        // IndexOf finds the label among the items that CreateControls filled from
                        // the same keys before calling this.
                        m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(labelValue.Key);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Must follow CreateControls; it removes both controls from the panel, disposes them and
        /// the tooltip, and nulls the fields.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            // Remove from panel.
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_comboBox);

            // Dispose of any controls.
            m_labelRT.Dispose();
            m_labelRT = null;
            m_comboBox.Dispose();
            m_comboBox = null;
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
