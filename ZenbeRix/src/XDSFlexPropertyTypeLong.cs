/*
 * Describes one whole-number property edited in a single numeric up-down box, bounded by an
 * optional min and max read from XML. FromXML loads the base properties and the bounds.
 * CreateControls builds the label and the blank box, applies any default that lies within the
 * bounds, and adds a tooltip showing the range. XMLFromControls writes whatever text the box holds
 * as one element, and DeleteControls disposes the controls.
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
    public class XDSFlexPropertyTypeLong : XDSFlexPropertyTypeBase
    {
        // variables
        public long m_lMin;
        /// <summary>
        /// With no bounds in the XML, the full long range is kept.
        /// </summary>
        public long m_lMax;
        public RichTextBox m_labelRT;
        public NumericUpDown m_numericUpDown;
        public ToolTip m_toolTip;

        // constructor
        public XDSFlexPropertyTypeLong(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = false;
            m_bMenu = false;
            m_labelRT = null;
            m_numericUpDown = null;
            m_toolTip = null;
            m_lMin = long.MinValue;
            m_lMax = long.MaxValue;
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
                    // A bound that fails to parse, such as "1.5" or "abc", makes the whole load
                    // return false at once.
                    if (strMin.Length > 0)
                    {
                        if (!long.TryParse(strMin, out m_lMin)) return false;
                    }

                    if (strMax.Length > 0)
                    {
                        if (!long.TryParse(strMax, out m_lMax)) return false;
                    }
                    bSuccess = true;
                }
            }
            // If the XML gives no min or max, the result is whatever the base load produced, and
            // the full long range is kept.
            return bSuccess;
        }
        /// <summary>
        /// Reads the text of the up-down's child control at index 1 rather than Value, so a box
        /// left blank counts as no value instead of zero.
        /// </summary>
        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // get value from the text of the numeric field
            if (m_numericUpDown.Controls[1].Text.Length > 0)
            {
                // The text is written as typed; for name "count" and text "42", the result is
                // "<count>42</count>".
                string strValue = m_numericUpDown.Controls[1].Text;
                strXML = string.Format("<{0}>{1}</{0}>", m_strName, strValue);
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
            m_numericUpDown = new NumericUpDown();
            // add control to panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_numericUpDown);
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
            // numericUpDown
            // 
            m_numericUpDown.Location = new System.Drawing.Point(m_iControlX, iY);
            m_numericUpDown.Name = "numericUpDown1";
            m_numericUpDown.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 26);
            m_numericUpDown.TabIndex = 1;
            // Minimum and Maximum are decimals, so any long bound converts without loss.
            m_numericUpDown.Minimum = m_lMin;
            m_numericUpDown.Maximum = m_lMax;
            // Clearing the edit text makes the box start blank, which XMLFromControls treats as no
            // value unless SetDefault fills it in below.
            m_numericUpDown.Controls[1].ResetText();
            // adjust y location for next controls
            iY += 26;
            // The row takes 26 px plus the long margin.
            iY += m_iLongMargin;

            // set control to default value if any
            SetDefault();

            // tooltip
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            // Without bounds, the tooltip shows long.MinValue and long.MaxValue.
            string strToolTip = string.Format("Type: Long\nMin: {0}\nMax: {1}", m_lMin, m_lMax);
            m_toolTip.SetToolTip(m_numericUpDown, strToolTip);
        }
        // Set the value
        public void SetDefault()
        {
            // A default is applied only if it parses and lies within the bounds; with min 0 and
            // max 100, "150" is ignored and the box stays blank.
            if ((m_strDefault != null) && (m_strDefault.Length > 0))
            {
                long lTemp = 0;

                if (long.TryParse(m_strDefault, out lTemp) && lTemp >= m_lMin && lTemp <= m_lMax)
                {
                    m_numericUpDown.Value = lTemp;
                }
            }
        }
        // Dispose of the created controls
        public void DeleteControls(ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            // This must follow CreateControls: the label, the box and the tooltip are disposed and
            // then set to null.
            panel.Controls.Remove(m_numericUpDown);
            // destruct controls
            m_labelRT.Dispose();
            m_labelRT = null;
            m_numericUpDown.Dispose();
            m_numericUpDown = null;
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
