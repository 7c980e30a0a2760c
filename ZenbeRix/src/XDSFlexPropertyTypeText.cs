/*
 * Edits a single free-text string property through a rich text box and writes it as one XML
 * element with escaped content. FromXML reads the base settings and an optional maximum length.
 * CreateControls builds a label and the text box on a panel and moves the caller's vertical
 * position down. XMLFromControls reads the text back, and DeleteControls disposes what
 * CreateControls made.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeText : XDSFlexPropertyTypeBase
    {
        public int m_iSize;
        public RichTextBox m_labelRT;
        public RichTextBox m_textBox;
        public ToolTip m_toolTip;

        public XDSFlexPropertyTypeText(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = false;
            m_bMenu = false;
            m_labelRT = null;
            m_textBox = null;
            m_toolTip = null;

            m_iSize = 0;
        }
        /// <summary>
        /// The result comes from base parsing alone; m_iSize keeps its earlier value when the XML
        /// gives no positive size.
        /// </summary>
        public bool FromXML(XmlNode property_node)
        {
            bool bResult = BasePropertiesFromXML(property_node);
            if (bResult == true)
            {
                // dertermine string size
                int iSize = XDSFlexProperty.SizeOfStringFromXML(property_node);
                if (iSize > 0)
                {
                    m_iSize = iSize;
                }
            }
            return bResult;
        }
        /// <summary>
        /// Escapes XML special characters so the text cannot break the element. For example, a&lt;b
        /// becomes a&amp;lt;b, giving &lt;note&gt;a&amp;lt;b&lt;/note&gt; for a property named
        /// note. Empty text is an error only when the property is required, and strXML is reset
        /// first.
        /// </summary>
        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bResult = true;
            strXML = "";

            if (m_textBox.Text.Length > 0)
            {
                // get value of text control
                string strValue = SecurityElement.Escape(m_textBox.Text);

                // add value to xml string
                strXML = string.Format("<{0}>{1}</{0}>", m_strName, strValue);
            }
            else if (m_bRequired)
            {
                // empty required property - fail
                strError = string.Format("Setting the value of property named '{0}' is required.", m_strLabel);
                bResult = false;
            }

            return bResult;
        }
        public void CreateControls(ref Panel panel, ref int iY)
        {
            // create controls
            m_labelRT = new RichTextBox();
            m_textBox = new RichTextBox();

            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_textBox);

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
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;
            if (m_bRequired == true)
            {
                m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }
            // SelectionColor affects the text appended after it, giving a black label and a red
            // asterisk when required.
            m_labelRT.SelectionColor = System.Drawing.Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired == true)
            {
                m_labelRT.SelectionColor = System.Drawing.Color.Red;
                m_labelRT.AppendText(" *");
            }

            // textBox1
            m_textBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_textBox.Name = "textBox1";
            m_textBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_textBox.TabIndex = 1;
            // Limits typing to the size read by FromXML.
            m_textBox.MaxLength = m_iSize;

            // The text box reuses the list box dimensions, so this row takes the list height plus
            // the long margin.
            iY += m_iMultiListBoxHeight + m_iLongMargin; // move below text control

            SetDefault();

            // tool tips
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;

            // For example, a size of 255 gives "Type: Text", a newline, then "Max length: 255".
            string strTip = string.Format("Type: Text" + "\n" + "Max length: {0}", m_iSize);
            m_toolTip.SetToolTip(m_textBox, strTip);
        }

        /// <summary>
        /// A null or empty default leaves the text box as created.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                m_textBox.Text = m_strDefault;
            }
        }

        /// <summary>
        /// Needs CreateControls to have run first, since every field is dereferenced; the fields
        /// are nulled after disposal.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_textBox);

            m_labelRT.Dispose();
            m_labelRT = null;

            m_textBox.Dispose();
            m_textBox = null;

            m_toolTip.Dispose();
            m_toolTip = null;
        }
    } // class
} // namespace
