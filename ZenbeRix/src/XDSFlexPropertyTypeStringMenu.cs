/*
 * Offers a single choice from a fixed menu for a string property. FromXML reads the size and the
 * label-to-value menu, CreateControls fills a drop-down list with the labels, and XMLFromControls
 * writes the value mapped to the selected label. SetDefault works the other way, finding the label
 * whose value equals the default, so it must run after the combo box is filled. Every method
 * except FromXML depends on controls made by CreateControls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeStringMenu : XDSFlexPropertyTypeBase
    {
        public int m_iSize; // from DTD
        /// <summary>
        /// Maps the labels shown in the combo box to the values written out; FromXML replaces this
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue; // from DTD

        // from DTD
        // the DTD didn't include <summary except in the comment section
        //<!ENTITY % String.Properties.dtd SYSTEM 
        //    "String.Properties.dtd">
        //%String.Properties.dtd;
        //<!-- 
        //<!ELEMENT summary (#PCDATA)>

        // control elements

        // order of declaration determines tab order
        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ToolTip m_toolTip;

        public XDSFlexPropertyTypeStringMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;

            // used in subsequent calls to determine what to call in XDSFlexProperty class
            m_bMulti = false;
            m_bMenu = true;

            // control elements
            m_labelRT = null;
            m_comboBox = null;
            m_toolTip = null;

            // from DTD
            m_iSize = 0;
            m_dictLabelValue = new Dictionary<string, string>();
        }

        public bool FromXML(XmlNode property_node)
        {
            // The menu is read only when a positive size was found; either way the method returns
            // the base parse result.
            bool bFromXML = BasePropertiesFromXML(property_node);

            // new properties

            // DTD requires this
            if (bFromXML)
            {
                m_iSize = XDSFlexProperty.SizeOfStringFromXML(property_node);
                if (m_iSize > 0)
                {
                    m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                    if (m_dictLabelValue.Count > 0)
                    {
                        bFromXML = true;
                    }
                }
            }
            return bFromXML;
        }

        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // empty xml if &NONE selected
            if (this.m_comboBox.SelectedItem != null)
            {
                // The combo box holds labels, so the selected label is turned back into its value;
                // for example, label High mapped to H under name priority gives
                // <priority>H</priority>. A label missing from the dictionary yields empty XML and
                // the call still succeeds.
                string strTmp = this.m_comboBox.SelectedItem.ToString();
                string strValue = "";

                if (m_dictLabelValue.TryGetValue(strTmp, out strValue))
                {
                    strXML = string.Format("<{0}>{1}</{0}>",
                    this.m_strName,
                    strValue);
                }
            }
            else
            {
                // With the DropDownList style, nothing is selected until the user picks or
                // SetDefault finds a match, so a required property left unpicked fails here.
                if (m_bRequired)
                {
                    strError = string.Format("Setting the value of property named '{0}' is required.",
                    this.m_strLabel);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds the label and drop-down, then advances iY by the 28-pixel row plus the long
        /// margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            // create all controls
            m_labelRT = new RichTextBox();
            m_comboBox = new ComboBox();

            // add to the panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);

            // 
            // label1
            // 
            this.m_labelRT.BackColor = System.Drawing.SystemColors.Control;
            this.m_labelRT.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_labelRT.DetectUrls = false;
            this.m_labelRT.Enabled = false;
            this.m_labelRT.Location = new System.Drawing.Point(this.m_iLabelX, iY);
            this.m_labelRT.Multiline = false;
            this.m_labelRT.Name = "label1";
            this.m_labelRT.ReadOnly = true;
            this.m_labelRT.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.m_labelRT.Size = new System.Drawing.Size(this.m_iControlX - this.m_iLabelX - 6, 26);
            this.m_labelRT.TabIndex = 0;

            // can use string ot include <b></b> in the text but does not allow <red></red>
            // must use this way, bold label, red * if required
            if (this.m_bRequired)
            {
                this.m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }

            this.m_labelRT.SelectionColor = Color.Black;
            this.m_labelRT.AppendText(this.m_strLabel);

            if (this.m_bRequired)
            {
                this.m_labelRT.SelectionColor = Color.Red;
                this.m_labelRT.AppendText(" *");
            }

            // 
            // comboBox1
            // 
            this.m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBox.FormattingEnabled = true;
            this.m_comboBox.Location = new System.Drawing.Point(this.m_iControlX, iY);
            this.m_comboBox.Name = "comboBox1";
            this.m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            this.m_comboBox.TabIndex = 1;

            // Only labels are added, in the dictionary's enumeration order; the DropDownList style
            // keeps the user from typing any other text.
            foreach (KeyValuePair<string, string> pair in m_dictLabelValue)
            {
                m_comboBox.Items.Add(pair.Key);
            }

            iY += 28;

            iY += this.m_iLongMargin;

            // do this after(m_comboBox.Items.Add) so i can search by value 
            SetDefault();

            //
            // tooltip
            //
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(this.m_comboBox, "Type: String Menu");
        }

        /// <summary>
        /// Matches the default against menu values, not labels, and selects the first label found.
        /// With no match, the selection stays empty and a required property fails on output.
        /// </summary>
        public void SetDefault()
        {
            // do this after(m_comboBox.Items.Add) so i can search by value 
            if (m_strDefault != null &&
                m_strDefault.Length > 0)
            {
                foreach (KeyValuePair<string, string> pair in m_dictLabelValue)
                {
                    if (pair.Value == m_strDefault)
                    {
                        m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(pair.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes and disposes the label, combo box and tooltip, then nulls the fields; this
        /// requires a prior CreateControls.
        /// </summary>
        public void DeleteControls(
           ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_comboBox);

            // delete controls
            this.m_labelRT.Dispose();
            this.m_labelRT = null;
            this.m_comboBox.Dispose();
            this.m_comboBox = null;
            this.m_toolTip.Dispose();
            this.m_toolTip = null;
        }
    }
}
