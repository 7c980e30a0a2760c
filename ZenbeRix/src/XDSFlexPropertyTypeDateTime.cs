/*
 * Shows one optional date-time value as a label and a date picker that starts blank, and writes
 * the chosen moment as a single XML element. m_bSelected records whether a value has been chosen,
 * either by the picker's events or by a default. XMLFromControls reads that flag because the
 * picker's Value always holds some date. CreateControls must run before SetDefault,
 * XMLFromControls and DeleteControls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeDateTime : XDSFlexPropertyTypeBase
    {
        public RichTextBox m_labelRT;
        public DateTimePicker m_dateTimePicker;
        public ToolTip m_toolTip;
        /// <summary>
        /// False until the user changes or closes the picker, or SetDefault applies a default;
        /// nothing in this class sets it back to false.
        /// </summary>
        public Boolean m_bSelected;

        public XDSFlexPropertyTypeDateTime(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = false;
            m_bMenu = false;

            m_labelRT = null;
            m_dateTimePicker = null;
            m_toolTip = null;
            m_bSelected = false;
        }

        public Boolean FromXML(XmlNode property_node)
        {
            return BasePropertiesFromXML(property_node);
        }

        /// <summary>
        /// A chosen value is written as year-month-day, a literal T, then 24-hour time to the
        /// second, inside one element named m_strName. With nothing chosen the output is empty, and
        /// it fails with a message only when the property is required.
        /// </summary>
        public Boolean XMLFromControls(ref String strXML, ref String strError)
        {
            Boolean bSuccess = true;

            strXML = "";
            if (m_bSelected)
            {
                String strValue = m_dateTimePicker.Value.ToString("yyyy-MM-ddTHH:mm:ss");
                strXML = String.Format("<{0}>{1}</{0}>", m_strName, strValue);
            }
            else
            {
                if (m_bRequired)
                {
                    strError = string.Format("Setting the value of property named '{0}' is required.", m_strLabel);
                    bSuccess = false;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Hooked to both ValueChanged and CloseUp, so closing the calendar counts as a choice even
        /// when the date was kept; it also swaps the blank format for the full one so the value
        /// becomes visible.
        /// </summary>
        private void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            m_bSelected = true;
            m_dateTimePicker.CustomFormat = "yyyy-MM-ddTHH:mm:ss";
        }

        public void CreateControls(ref Panel panel, ref Int32 iY)
        {
            m_labelRT = new RichTextBox();
            m_dateTimePicker = new System.Windows.Forms.DateTimePicker();

            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_dateTimePicker);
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
            m_labelRT.Size = new System.Drawing.Size(m_iControlX - m_iLabelX - 6, 26);
            m_labelRT.TabIndex = 0;

            if (m_bRequired)
            {
                m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }
            m_labelRT.SelectionColor = Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired)
            {
                m_labelRT.SelectionColor = Color.Red;
                m_labelRT.AppendText(" *");
            }
            //
            // m_dateTimePicker
            //
            m_dateTimePicker.Location = new System.Drawing.Point(m_iControlX, iY);
            m_dateTimePicker.Name = "dateTimePicker1";
            m_dateTimePicker.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 26);
            m_dateTimePicker.TabIndex = 4;
            // A custom format of a single space shows an empty box until the handler switches
            // formats, since the picker cannot itself hold "no date".
            m_dateTimePicker.Format = DateTimePickerFormat.Custom;
            m_dateTimePicker.CustomFormat = " ";
            m_dateTimePicker.ValueChanged += new System.EventHandler(dateTimePicker_ValueChanged);
            m_dateTimePicker.CloseUp += new System.EventHandler(dateTimePicker_ValueChanged);

            // Moves iY past the 26-pixel picker row and the long margin.
            iY = iY + 26;
            iY = iY + m_iLongMargin;

            SetDefault();
            //
            // toolTip
            //
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(m_dateTimePicker, "Type: DateTime");
        }

        /// <summary>
        /// DateTime.Parse reads m_strDefault in the current culture and throws FormatException when
        /// it cannot; m_bSelected is set first, so the default counts as chosen.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                m_bSelected = true;
                m_dateTimePicker.Value = DateTime.Parse(m_strDefault);
            }
        }

        /// <summary>
        /// Needs CreateControls to have run; m_bSelected is left unchanged, so a later
        /// CreateControls starts with the previous choice flag.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_dateTimePicker);

            m_labelRT.Dispose();
            m_labelRT = null;
            m_dateTimePicker.Dispose();
            m_dateTimePicker = null;
            m_toolTip.Dispose();
            m_toolTip = null;

        }
    }
}
