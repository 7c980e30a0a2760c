/*
 * Edits a property that holds a list of integers. FromXML reads the base fields and optional min
 * and max bounds. CreateControls applies those bounds to a numeric entry field with an add button,
 * placed above a list with a remove button. The add button appends the field's value to the list
 * as text, and XMLFromControls writes one element per list entry, in order. The controls exist
 * only between CreateControls and DeleteControls, and the click handlers, SetDefault and
 * XMLFromControls all depend on them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeIntegerMulti : XDSFlexPropertyTypeBase
	{
		public int m_iValue;

		public int m_iMin;
		public int m_iMax;

		public RichTextBox m_labelRT;
		public NumericUpDown m_numericUpDown;
		public ListBox m_listBox;
		public RoundButton m_buttonAdd;
		public RoundButton m_buttonDelete;
		public ToolTip m_toolTip;

		public XDSFlexPropertyTypeIntegerMulti(string strPropertyClass)
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = true;
			m_bMenu = false;

			m_labelRT = null;
			m_numericUpDown = null;
			m_listBox = null;
			m_toolTip = null;
			m_buttonAdd = null;
			m_buttonDelete = null;

			// The bounds cover the full Int32 range until FromXML narrows them; CreateControls
			// copies both into the numeric field.
			m_iMin = Int32.MinValue;
			m_iMax = Int32.MaxValue;
		}

		/// <summary>
		/// A missing bound keeps its current value; an unparsable one returns false immediately.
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
		/// List entries are strings already made by the add button; for example, entries 4 and 7
		/// give &lt;Name&gt;4&lt;/Name&gt;&lt;Name&gt;7&lt;/Name&gt;, where Name is m_strName. An
		/// empty list fails only when the property is required, and then strError is set.
		/// </summary>
		public bool XMLFromControls(
			ref string strXML,
			ref string strError)
		{
			bool b = true;

			strXML = "";

			if (m_listBox.Items.Count > 0)
			{
				foreach (string s_list_item in m_listBox.Items)
				{
					string strRoot = string.Format("<{0}>{1}</{0}>",
						m_strName,
						s_list_item);

					strXML += strRoot;
				}
			}
			else if (m_bRequired == true)
			{
				strError = string.Format("At least one value of property named '{0}' is required.", m_strLabel);
				b = false;
			}

			return b;
		}

		/// <summary>
		/// A blank edit box means no number was entered, so nothing is added. Otherwise Value,
		/// which the field keeps within its bounds, is stored as text, and duplicates are allowed.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (m_numericUpDown.Controls[1].Text.Length > 0)
			{
				int iNumber = (int)m_numericUpDown.Value;

				m_listBox.Items.Add(iNumber.ToString());
			}
		}
		/// <summary>
		/// SelectedIndex is -1 without a selection, so only a selected entry is ever removed.
		/// </summary>
		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if (m_listBox.SelectedIndex > -1)
			{
				m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
			}
		}

		/// <summary>
		/// Builds two rows from iY and advances iY by 26 plus m_iShortMargin plus
		/// m_iMultiListBoxHeight plus m_iLongMargin, so the next property starts below. FromXML
		/// should run first so that the bounds are set.
		/// </summary>
		public void CreateControls(
            ref Panel panel, 
            ref int iY)
		{
			m_labelRT = new RichTextBox();
			m_numericUpDown = new NumericUpDown();
			m_listBox = new ListBox();
			m_buttonAdd = new RoundButton();
			m_buttonDelete = new RoundButton();

			// PROPERTY LABEL
			{
				panel.Controls.Add(m_labelRT);

				m_labelRT.BackColor = SystemColors.Control;
				m_labelRT.BorderStyle = BorderStyle.None;
				m_labelRT.DetectUrls = false;
				// Disabled and read-only, so the label cannot take focus.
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
					// Set before any text is appended, so the bold font covers the whole label.
					m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
				}

				// Each SelectionColor applies to the next appended text: the label in black, then
				// the red required marker.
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
				
				m_numericUpDown.Location = new Point(
					m_iControlX, 
                    iY);
				m_numericUpDown.Name = "numericUpDown1";
				m_numericUpDown.Size = new Size(
					m_iMultiListBoxWidth, 
                    26);
				m_numericUpDown.TabIndex = 1;
				m_numericUpDown.Minimum = m_iMin;
				m_numericUpDown.Maximum = m_iMax;
				// Controls[1] is the field's inner edit box; clearing it starts the field blank,
				// and the add button reads blank as no number.
				m_numericUpDown.Controls[1].ResetText();

				m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
				m_buttonAdd.FlatStyle = FlatStyle.Flat;
				m_buttonAdd.FlatAppearance.BorderSize = 0;
				m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				// Positioned 6 pixels right of the field and 2 pixels above its top, using iY
				// before this row's height is added; the button joins the panel later, with the
				// list.
				m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
				m_buttonAdd.Name = "button2";
				m_buttonAdd.Size = new System.Drawing.Size(25, 25);
				m_buttonAdd.TabIndex = 5;
				m_buttonAdd.Text = "+";
				m_buttonAdd.UseVisualStyleBackColor = true;
				m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

				iY += 26;
				iY += m_iShortMargin;
			}

			// LIST BOX
			{
				panel.Controls.Add(m_listBox);
				panel.Controls.Add(m_buttonAdd);
				panel.Controls.Add(m_buttonDelete);
				
				m_listBox.FormattingEnabled = true;
				m_listBox.ItemHeight = 20;
				m_listBox.Location = new Point(
					m_iControlX,
					iY);
				m_listBox.Name = "listBox1";
				m_listBox.Size = new Size(
					m_iMultiListBoxWidth, 
                    m_iMultiListBoxHeight);
				m_listBox.TabIndex = 4;

				m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
				m_buttonDelete.FlatStyle = FlatStyle.Flat;
				m_buttonDelete.FlatAppearance.BorderSize = 0;
				m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				// Aligned with the top of the list in the same way the add button is aligned with
				// the field.
				m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
				m_buttonDelete.Name = "button3";
				m_buttonDelete.Size = new System.Drawing.Size(25, 25);
				m_buttonDelete.TabIndex = 6;
				m_buttonDelete.Text = "-";
				m_buttonDelete.UseVisualStyleBackColor = true;
				m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

				iY += m_iMultiListBoxHeight;
				iY += m_iLongMargin;
			}

			// Fills only the entry field with an in-range default; the list itself starts empty.
			SetDefault();

			m_toolTip = new ToolTip();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;

			string strToolTip = string.Format(
				"Type: Integer Multi\nMin: {0}\nMax: {1}",
				m_iMin,
				m_iMax);
			m_toolTip.SetToolTip(m_numericUpDown, strToolTip);
		}

		public void SetDefault()
		{
			if (m_strDefault != null && m_strDefault.Length > 0)
			{
				Int32 i = 0;
				// Unparsable or out-of-range defaults are ignored; with min 0 and max 10, a
				// default of 12 leaves the field blank.
				if (Int32.TryParse(m_strDefault, out i) == true && i >= m_iMin && i <= m_iMax)
				{
					m_numericUpDown.Value = i;
				}
			}
		}

        /// <summary>
        /// Each field is dereferenced before it is disposed and cleared, so CreateControls must
        /// have run first.
        /// </summary>
        public void DeleteControls(
            ref Panel panel)
		{
			panel.Controls.Remove(m_labelRT);
			panel.Controls.Remove(m_numericUpDown);
			panel.Controls.Remove(m_listBox);
			panel.Controls.Remove(m_buttonAdd);
			panel.Controls.Remove(m_buttonDelete);
			
			m_labelRT.Dispose();
			m_labelRT = null;

			m_numericUpDown.Dispose();
			m_numericUpDown = null;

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
