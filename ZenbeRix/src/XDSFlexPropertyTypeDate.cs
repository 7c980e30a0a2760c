/*
 * Shows one date property as a label and a date picker on the caller's panel, then turns the
 * picked date back into an XML element. CreateControls has to run before XMLFromControls,
 * SetDefault or DeleteControls, because each of them uses the controls it builds. The picker
 * starts blank, and m_bSelected records whether the user or a default has supplied a date. An
 * element is written only when it has; otherwise a required property returns an error message
 * instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeDate : XDSFlexPropertyTypeBase
	{
		public RichTextBox			m_labelRT;
		public DateTimePicker		m_dateTimePicker;
		public ToolTip				m_toolTip;
		/// <summary>
		/// A blank picker still holds a Value, so this flag is what separates a chosen date from no
		/// date at all.
		/// </summary>
		public bool					m_bSelected;

		public XDSFlexPropertyTypeDate(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = false;
			m_bMenu = false;
			m_labelRT = null;
			m_dateTimePicker = null;
			m_toolTip = null;
			m_bSelected = false;
		}

		public bool FromXML(XmlNode property_node)
		{
			return BasePropertiesFromXML(property_node);
		}

		public bool XMLFromControls(ref string strXML, ref string strError)
		{
			bool		bReturn = true;

			strXML = "";
			if(m_bSelected)
			{
				// The "yyyy-MM-dd" format gives a four-digit year and a zero-padded month and day,
				// so the element text is always ten characters.
				string		strSelected = m_dateTimePicker.Value.ToString("yyyy-MM-dd");
				strXML = String.Format("<{0}>{1}</{0}>", m_strName, strSelected);
			}
			else if(m_bRequired)
			{
				strError = String.Format("Setting the value of property named '{0}' is required.", m_strLabel);
				bReturn = false;
			}
			return bReturn;
		}

		private void dateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			// This handler is wired to both ValueChanged and CloseUp, so closing the calendar
			// marks the property as set even when the shown date was kept.
			m_bSelected = true;
			m_dateTimePicker.CustomFormat = "yyyy-MM-dd";
		}

		public void CreateControls(ref Panel panel, ref int iY)
		{
			m_labelRT = new RichTextBox();
			m_dateTimePicker= new DateTimePicker();
			panel.Controls.Add(m_labelRT);
			panel.Controls.Add(m_dateTimePicker);

			m_labelRT.BackColor = SystemColors.Control;
			m_labelRT.BorderStyle = BorderStyle.None;
			m_labelRT.DetectUrls = false;
			m_labelRT.Enabled = false;
			m_labelRT.Location = new Point(m_iLabelX, iY);
			m_labelRT.Multiline = false;
			m_labelRT.Name = "label1";
			m_labelRT.ReadOnly = true;
			m_labelRT.ScrollBars = RichTextBoxScrollBars.None;
			m_labelRT.Size = new Size(m_iControlX - m_iLabelX - 6, 26);
			m_labelRT.TabIndex = 0;
			if(m_bRequired)
			{
				m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
			}
			// The colour applies to text appended after it, which makes the label black and the
			// required marker red.
			m_labelRT.SelectionColor = Color.Black;
			m_labelRT.AppendText(m_strLabel);
			if(m_bRequired)
			{
				m_labelRT.SelectionColor = Color.Red;
				m_labelRT.AppendText(" *");
			}

			m_dateTimePicker.Location = new Point(m_iControlX, iY);
			m_dateTimePicker.Name = "dateTimePicker1";
			m_dateTimePicker.Size = new Size(m_iMultiListBoxWidth, 26);
			m_dateTimePicker.TabIndex = 1;
			m_dateTimePicker.Format = DateTimePickerFormat.Custom;
			// With a single space as the format, the box looks empty until a date is chosen.
			m_dateTimePicker.CustomFormat = " ";
			m_dateTimePicker.ValueChanged += new System.EventHandler(this.dateTimePicker_ValueChanged);
			m_dateTimePicker.CloseUp += new System.EventHandler(this.dateTimePicker_ValueChanged);

			// Moves the shared y cursor down by the row height plus the margin, so the next
			// property is placed below this one.
			iY += 26;
            iY += m_iLongMargin;
			SetDefault();

			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;
			m_toolTip.SetToolTip(m_dateTimePicker, "Type: Date");
		}

		public void SetDefault()
		{
			if(m_strDefault != null && m_strDefault.Length > 0)
			{
				m_bSelected = true;
				// Assigning Value raises ValueChanged only when the date actually changes, and
				// that handler is what swaps in the visible format.
				m_dateTimePicker.Value = DateTime.Parse(m_strDefault);
			}
		}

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
