/*
 * Edits a single integer property through a numeric field with optional bounds. FromXML reads the
 * base fields and any min and max limits. CreateControls builds a label and a bounded field,
 * starts the field blank and applies a default if it is in range. XMLFromControls writes the typed
 * text as one element, and DeleteControls disposes the controls; both need CreateControls first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeInteger : XDSFlexPropertyTypeBase
	{
		public int m_iMin;
		public int m_iMax;

		public RichTextBox m_labelRT;
		public NumericUpDown m_numericUpDown;
		public ToolTip m_toolTip;

		public XDSFlexPropertyTypeInteger(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = false;
			m_bMenu = false;

			m_labelRT = null;
			m_numericUpDown = null;
			m_toolTip = null;

			// The bounds cover the full Int32 range until FromXML narrows them.
			m_iMin = Int32.MinValue;
			m_iMax = Int32.MaxValue;
		}

		/// <summary>
		/// An empty min or max string keeps the current bound; an unparsable one makes the method
		/// return false at once.
		/// </summary>
		public bool FromXML(
			XmlNode property_node)
		{
			bool b = BasePropertiesFromXML(property_node);
			if (b == true)
			{
				string strMin = "";
				string strMax = "";

				if (XDSFlexProperty.MinMaxStringsFromXML(
					property_node,
					ref strMin,
					ref strMax) == true)
				{
					if (strMin.Length > 0)
					{
						if (Int32.TryParse(strMin, out m_iMin) == false) return false;
					}
					if (strMax.Length > 0)
					{
						if (Int32.TryParse(strMax, out m_iMax) == false) return false;
					}
					b = true;
				}
			}

			return b;
		}
		/// <summary>
		/// Reads the field's inner text box rather than Value, so a blank field writes nothing and
		/// fails only when the property is required; for example, the text 42 gives
		/// &lt;Name&gt;42&lt;/Name&gt;, where Name is m_strName.
		/// </summary>
		public bool XMLFromControls(
			ref string strXML,
			ref string strError)
		{
			bool b = true;

			strXML = "";

			if (m_numericUpDown.Controls[1].Text.Length > 0)
			{
				string strValue = m_numericUpDown.Controls[1].Text;

				strXML = string.Format("<{0}>{1}</{0}>",
					m_strName,
					strValue);
			}
			else if (m_bRequired == true)
			{
				strError = string.Format("Setting the value of property named '{0}' is required.", m_strLabel);
				b = false;
			}

			return b;
		}

		public void CreateControls(
            ref Panel panel, 
            ref int iY)
		{
			m_labelRT = new RichTextBox();
			m_numericUpDown = new NumericUpDown();

			// PROPERTY LABEL
			{
				panel.Controls.Add(m_labelRT);

				m_labelRT.BackColor = SystemColors.Control;
				m_labelRT.BorderStyle = BorderStyle.None;
				m_labelRT.DetectUrls = false;
				m_labelRT.Enabled = false;
				m_labelRT.Location = new Point(
					m_iLabelX, 
                    iY);
				m_labelRT.Multiline = false;
				m_labelRT.Name = "label1";
				m_labelRT.ReadOnly = true;
				m_labelRT.ScrollBars = RichTextBoxScrollBars.None;
				m_labelRT.Size = new Size(
					m_iControlX - m_iLabelX - 6, 
                    26);
				m_labelRT.TabIndex = 0;
				if (m_bRequired == true)
				{
					m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
				}

				m_labelRT.SelectionColor = Color.Black;
				m_labelRT.AppendText(m_strLabel);
				if (m_bRequired == true)
				{
					m_labelRT.SelectionColor = Color.Red;
					m_labelRT.AppendText(" *");
				}
			}

			// PROPERTY VALUE
			{
				panel.Controls.Add(m_numericUpDown);
				
				m_numericUpDown.Location = new Point(m_iControlX, iY);
				m_numericUpDown.Name = "numericUpDown1";
				m_numericUpDown.Size = new Size(m_iMultiListBoxWidth, 26);
				m_numericUpDown.TabIndex = 1;
				m_numericUpDown.Minimum = m_iMin;
				m_numericUpDown.Maximum = m_iMax;
				// Controls[1] is the field's inner edit box. Clearing it makes the field start
				// blank instead of showing a number, and XMLFromControls treats blank as no value.
				m_numericUpDown.Controls[1].ResetText();

				// Advances iY past the 26-pixel row and m_iLongMargin for the next property.
				iY += 26;
				iY += m_iLongMargin;
			}

			SetDefault();
		
			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;

			string strToolTip = string.Format(
				"Type: Integer\nMin: {0}\nMax: {1}",
				m_iMin,
				m_iMax);
			m_toolTip.SetToolTip(m_numericUpDown, strToolTip);
		}

		public void SetDefault()
		{
			if (m_strDefault != null && m_strDefault.Length > 0)
			{
				Int32 i = 0;
				// A default that does not parse or falls outside the bounds is ignored; with min 0
				// and max 10, a default of 15 leaves the field blank.
				if (Int32.TryParse(m_strDefault, out i) == true && i >= m_iMin && i <= m_iMax)
				{
					m_numericUpDown.Value = i;
				}
			}
		}

        /// <summary>
        /// Every field is dereferenced here, so CreateControls must have run first.
        /// </summary>
        public void DeleteControls(
            ref Panel panel)
		{
			panel.Controls.Remove(m_labelRT);
			panel.Controls.Remove(m_numericUpDown);

			m_labelRT.Dispose();
			m_labelRT = null;

			m_numericUpDown.Dispose();
			m_numericUpDown = null;

			m_toolTip.Dispose();
			m_toolTip = null;
		}
	}
}
