/*
 * Edits a single integer property chosen from a menu of label-to-value pairs. FromXML reads the
 * base fields, optional min and max bounds and the menu, and fails if any menu value is not an
 * integer. CreateControls shows a label and a drop-down of the labels, with the default
 * pre-selected. XMLFromControls writes the selected label's value as one element, and
 * DeleteControls disposes what CreateControls built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeIntegerMenu : XDSFlexPropertyTypeBase
	{
		public int m_iMin;
		public int m_iMax;

		public Dictionary<string, string> m_dictLabelValue;

		public RichTextBox m_labelRT;
		public ComboBox m_comboBox;

		public ToolTip m_toolTip;

		public XDSFlexPropertyTypeIntegerMenu(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = false;
			m_bMenu = true;

			m_labelRT = null;
			m_comboBox = null;

			m_toolTip = null;

			m_iMin = Int32.MinValue;
			m_iMax = Int32.MaxValue;

			m_dictLabelValue = new Dictionary<string, string>();
		}

		public bool FromXML(
			XmlNode property_node)
		{
			// When the base read fails, neither the bounds nor the menu are read, and false is
			// returned.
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
					// An unparsable bound returns false straight away, before the menu is read.
					if (strMin.Length > 0)
					{
						if (Int32.TryParse(strMin, out m_iMin) == false) return false;
					}
					if (strMax.Length > 0)
					{
						if (Int32.TryParse(strMax, out m_iMax) == false) return false;
					}
				}
				
				m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(
					property_node);
				// Each menu value must parse as Int32; for example, with values 1 and x the result
				// turns false at x. Labels are not checked, and an empty menu still succeeds.
				if (m_dictLabelValue.Count > 0)
				{
					foreach (KeyValuePair<string, string> kvp_label_value in m_dictLabelValue)
					{
						Int32 ii = 0;
						if (Int32.TryParse(kvp_label_value.Value, out ii) == false)
						{
							b = false;
							break;
						}
					}
				}
			}

			return b;
		}
		public bool XMLFromControls(
			ref string strXML,
			ref string strError)
		{
			bool b = true;

			strXML = "";

			// The drop-down holds labels, so the selection is mapped back to its value; with label
			// A mapped to 3, the output is <Name>3</Name>, where Name is m_strName. No selection
			// fails only when the property is required.
			if (m_comboBox.SelectedItem != null)
			{
				string strMenuItemLabel = m_comboBox.SelectedItem.ToString();

				string strMenuItemValue;
				if (m_dictLabelValue.TryGetValue(
					strMenuItemLabel,
					out strMenuItemValue) == true)
				{
					strXML = string.Format("<{0}>{1}</{0}>",
						m_strName,
						strMenuItemValue);
				}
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
			m_comboBox = new ComboBox();
			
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
				panel.Controls.Add(m_comboBox);
				
				// DropDownList allows only the listed labels, all of which are dictionary keys, so
				// every selection has a value.
				m_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				m_comboBox.FormattingEnabled = true;
				m_comboBox.Location = new Point(
					m_iControlX,
					iY);
				m_comboBox.Name = "comboBox1";
				m_comboBox.Size = new Size(m_iMultiListBoxWidth, 28);
				m_comboBox.TabIndex = 1;

				foreach (KeyValuePair<string, string> kvp_label_value in m_dictLabelValue)
				{
					m_comboBox.Items.Add(kvp_label_value.Key);
				}

				// Advances iY by the 28-pixel row and m_iLongMargin.
				iY += 28;
				iY += m_iLongMargin;
			}

			// Called once the drop-down holds its labels, because it finds the item index by
			// label.
			SetDefault();
			
			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;

			string strToolTip = string.Format(
				"Type: Integer Menu");
			m_toolTip.SetToolTip(m_comboBox, strToolTip);
		}

		public void SetDefault()
		{
			// Compares the default with menu values, not labels; with label A mapped to 3, a
			// default of 3 selects A, and an unmatched default leaves the drop-down empty.
			if (m_strDefault != null && m_strDefault.Length > 0)
			{
				foreach (KeyValuePair<string, string> kvp_label_value in m_dictLabelValue)
				{
					if (kvp_label_value.Value == m_strDefault)
					{
						m_comboBox.SelectedIndex = m_comboBox.Items.IndexOf(kvp_label_value.Key);
						break;
					}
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
			panel.Controls.Remove(m_comboBox);

			m_labelRT.Dispose();
			m_labelRT = null;

			m_comboBox.Dispose();  
			m_comboBox = null;  

			m_toolTip.Dispose();
			m_toolTip = null;
		}
	}
}
