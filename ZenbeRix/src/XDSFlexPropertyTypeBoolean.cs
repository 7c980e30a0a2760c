using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeBoolean : XDSFlexPropertyTypeBase            // This is the class for Boolean Properties without a menu
	{
		public RichTextBox			m_labelRT;
		public CheckBox				m_checkBox;
		public ToolTip				m_toolTip;

		public XDSFlexPropertyTypeBoolean(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_labelRT = null;
			m_checkBox = null;
			m_toolTip = null;
			m_bMulti = false;
			m_bMenu = false;
		}

		public bool FromXML(XmlNode property_node)
		{
			return BasePropertiesFromXML(property_node);
		}

		public bool XMLFromControls(ref string strXML, ref string strError)
		{
			if(m_checkBox.Checked)
			{
				strXML = String.Format("<{0}>true</{0}>", m_strName);
			}
			else
			{
				strXML = String.Format("<{0}>false</{0}>", m_strName);
			}
			return true;
		}

		public void CreateControls(ref Panel panel, ref int iY)
		{
			m_labelRT = new RichTextBox();
			m_checkBox = new CheckBox();
			panel.Controls.Add(m_labelRT);
			panel.Controls.Add(m_checkBox);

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
			m_labelRT.SelectionColor = Color.Black;
			m_labelRT.AppendText(m_strLabel);
			if(m_bRequired)
			{
				m_labelRT.SelectionColor = Color.Red;
				m_labelRT.AppendText(" *");
			}

			m_checkBox.Location = new Point(m_iControlX, iY);
			m_checkBox.Name = "checkBox1";
			m_checkBox.Size = new Size(m_iMultiListBoxWidth, 26);
			m_checkBox.TabIndex = 1;

			iY += 26;
			iY += m_iLongMargin;
			SetDefault();

			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;
			m_toolTip.SetToolTip(m_checkBox, "Type: Boolean");
		}

		public void SetDefault()
		{
			if(m_strDefault != null && m_strDefault.Length > 0)
			{
				m_checkBox.Checked = (m_strDefault == "true");
			}
		}

		public void DeleteControls(ref Panel panel)
		{
			panel.Controls.Remove(m_labelRT);
			panel.Controls.Remove(m_checkBox);
			m_labelRT.Dispose();
			m_labelRT = null;
			m_checkBox.Dispose();
			m_checkBox = null;
			m_toolTip.Dispose();
			m_toolTip = null;
		}
	}
}
