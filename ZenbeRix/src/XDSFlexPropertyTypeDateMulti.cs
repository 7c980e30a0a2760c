/*
 * Shows a date property that can hold several dates. A picker and a "+" button add the picked date
 * to a list box, a "-" button removes the selected entry, and the list contents become one XML
 * element per date. The picker starts blank, and its ValueChanged handler switches it to a visible
 * format; the add handler checks that format to tell whether a date was chosen. CreateControls
 * lays out two rows and advances the caller's y cursor; it must run before the other calls use the
 * controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeDateMulti : XDSFlexPropertyTypeBase
	{
		public RichTextBox			m_labelRT;
		public DateTimePicker		m_dateTimePicker;
		public ListBox				m_listBox;
		public RoundButton			m_buttonAdd;
		public RoundButton			m_buttonDelete;
		public ToolTip				m_toolTip;

		public XDSFlexPropertyTypeDateMulti(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = true;
			m_bMenu = false;
			m_labelRT = null;
			m_dateTimePicker = null;
			m_listBox = null;
			m_buttonAdd = null;
			m_buttonDelete = null;
			m_toolTip = null;
		}

		private void buttonAdd_Click(Object sender, System.EventArgs e)
		{
			DateTime		dateTime;

			// The format is a single space until a date is picked and "yyyy-MM-dd" (ten
			// characters) afterwards, so a length above 2 means the picker holds a chosen date.
			// Nothing stops the same date being added twice.
			if(m_dateTimePicker.CustomFormat.Length > 2)
			{
				dateTime = m_dateTimePicker.Value;
				string		strValue = dateTime.ToString("yyyy-MM-dd");
				m_listBox.Items.Add(strValue);
			}
		}

		private void buttonDelete_Click(Object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so this guard keeps RemoveAt from
			// being called without a selection.
			if(m_listBox.SelectedIndex > -1)
			{
				m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
			}
		}

		public bool FromXML(XmlNode property_node)
		{
			return BasePropertiesFromXML(property_node);
		}

		public bool XMLFromControls(ref string strXML, ref string strError)
		{
			bool		bReturn = true;

			strXML = "";
			if(m_listBox.Items.Count > 0)
			{
				// Every item is a string added by buttonAdd_Click. With two entries the output is
				// two sibling elements with the same name, joined in list order with no separator.
				foreach(string strValue in m_listBox.Items)
				{
					string		strReturn = String.Format("<{0}>{1}</{0}>", m_strName, strValue);
					strXML += strReturn;
				}
			}
			else if(m_bRequired)
			{
				// If the list is empty and the property is not required, the call returns true
				// with an empty strXML.
				strError = String.Format("At least one value of property named '{0}' is required.", m_strLabel);
				bReturn = false;
			}
			return bReturn;
		}

		private void dateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			// Unlike the single-date type, this one keeps no selected flag; the list contents
			// alone decide the output.
			m_dateTimePicker.CustomFormat = "yyyy-MM-dd";
		}

		public void CreateControls(ref Panel panel, ref int iY)
		{
			m_labelRT = new RichTextBox();
			m_dateTimePicker = new DateTimePicker();
			m_listBox = new ListBox();
			m_buttonAdd = new RoundButton();
			m_buttonDelete = new RoundButton();
			panel.Controls.Add(m_labelRT);
			panel.Controls.Add(m_dateTimePicker);
			panel.Controls.Add(m_listBox);
			panel.Controls.Add(m_buttonAdd);
			panel.Controls.Add(m_buttonDelete);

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

			m_dateTimePicker.Location = new Point(m_iControlX, iY);
			m_dateTimePicker.Name = "dateTimePicker1";
			m_dateTimePicker.Size = new Size(m_iMultiListBoxWidth, 26);
			m_dateTimePicker.TabIndex = 4;
			m_dateTimePicker.Format = DateTimePickerFormat.Custom;
			m_dateTimePicker.CustomFormat = " ";
			m_dateTimePicker.ValueChanged += new System.EventHandler(this.dateTimePicker_ValueChanged);

			m_buttonAdd.Margin = new Padding(1, 0, 0, 0);
			m_buttonAdd.FlatStyle = FlatStyle.Flat;
			m_buttonAdd.FlatAppearance.BorderSize = 0;
			m_buttonAdd.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			// The add button sits on the picker's row, 6 pixels to the right of the picker and 2
			// pixels higher.
			m_buttonAdd.Location = new Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
			m_buttonAdd.Name = "button2";
			m_buttonAdd.Size = new Size(25, 25);
			m_buttonAdd.TabIndex = 5;
			m_buttonAdd.Text = "+";
			m_buttonAdd.UseVisualStyleBackColor = true;
			m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

			// Starts the second row, a short margin below the picker, for the list box and the
			// delete button.
			iY += 26;
			iY += m_iShortMargin;
			m_listBox.FormattingEnabled = true;
			m_listBox.ItemHeight = 20;
			m_listBox.Location = new Point(m_iControlX, iY);
			m_listBox.Name = "listBox1";
			m_listBox.Size = new Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
			m_listBox.TabIndex = 4;

			m_buttonDelete.Margin = new Padding(1, 0, 0, 0);
			m_buttonDelete.FlatStyle = FlatStyle.Flat;
			m_buttonDelete.FlatAppearance.BorderSize = 0;
			m_buttonDelete.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			m_buttonDelete.Location = new Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
			m_buttonDelete.Name = "button3";
			m_buttonDelete.Size = new Size(25, 25);
			m_buttonDelete.TabIndex = 6;
			m_buttonDelete.Text = "-";
			m_buttonDelete.UseVisualStyleBackColor = true;
			m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

			// In total this property uses 26 plus the short margin plus the list height plus the
			// long margin of vertical space.
			iY += m_iMultiListBoxHeight;
            iY += m_iLongMargin;
			SetDefault();

			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;
			m_toolTip.SetToolTip(m_dateTimePicker, "Type: Date Multi");
		}

		public void SetDefault()
		{
			if(m_strDefault != null && m_strDefault.Length > 0)
			{
				// Only the picker is set. The default reaches the list, and so the XML, only if
				// the user presses "+".
				m_dateTimePicker.Value = DateTime.Parse(m_strDefault);
			}
		}

		public void DeleteControls(ref Panel panel)
		{
			panel.Controls.Remove(m_labelRT);
			panel.Controls.Remove(m_dateTimePicker);
			panel.Controls.Remove(m_listBox);
			panel.Controls.Remove(m_buttonAdd);
			panel.Controls.Remove(m_buttonDelete);
			m_labelRT.Dispose();
			m_labelRT = null;
			m_dateTimePicker.Dispose();
			m_dateTimePicker = null;
			m_listBox.Dispose();
			m_listBox = null;
			m_buttonAdd.Dispose();
			m_buttonAdd = null;
			m_buttonDelete.Dispose();
			m_buttonDelete = null;
			m_toolTip.Dispose();
			m_toolTip = null;
		}
	}
}
