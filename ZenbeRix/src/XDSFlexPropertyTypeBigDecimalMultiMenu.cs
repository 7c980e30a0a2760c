/*
 * Turns a property definition with a label-to-value menu into a pick-and-collect form field.
 * FromXML fills the menu dictionary and the precision and scale. CreateControls lays out a
 * drop-down of labels with + and - buttons beside a list box, and XMLFromControls writes one
 * element per collected label using its mapped value. The combo box and list box hold labels, not
 * values, so every lookup goes back through m_dictLabelValue. CreateControls must run before
 * SetDefault, XMLFromControls or DeleteControls, because they all use the controls it creates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeBigDecimalMultiMenu : XDSFlexPropertyTypeBase
    {
        /// <summary>
        /// Stays 0 unless FromXML finds a non-empty precision string; the same holds for m_iScale.
        /// </summary>
        public int m_iPrecision; // from DTD
        public int m_iScale; // from DTD
        /// <summary>
        /// Keys are the labels shown in the combo box and list box, and values are what
        /// XMLFromControls writes; FromXML replaces this dictionary wholesale.
        /// </summary>
        public Dictionary<string, string> m_dictLabelValue; // from DTD

        // from DTD
        // <!ELEMENT width (#PCDATA)>
        // <!ELEMENT height (#PCDATA)>
        // <!ELEMENT precision (#PCDATA)>
        // <!ELEMENT scale (#PCDATA)>

        // control elements

        // order of declaration determines tab order
        public RichTextBox m_labelRT;
        public ComboBox m_comboBox;
        public ListBox m_listBox;
        public ToolTip m_toolTip;
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;

        /// <summary>
        /// The multi and menu flags tell callers that this property takes several values from a
        /// fixed menu; the controls stay null until CreateControls.
        /// </summary>
        public XDSFlexPropertyTypeBigDecimalMultiMenu(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            m_bMulti = true;
            m_bMenu = true;

            // control elements
            m_labelRT = null;
            m_comboBox = null;
            m_listBox = null;
            m_toolTip = null;
            m_buttonAdd = null;
            m_buttonDelete = null;

            // from DTD
            m_iPrecision = 0;
            m_iScale = 0;
            m_dictLabelValue = new Dictionary<string, string>();
        }

        public bool FromXML(XmlNode property_node)
        {
            // The method returns the base parse result; the steps below only fill extra fields and
            // never turn it to false.
            bool bFromXML = BasePropertiesFromXML(property_node);

            // new properties

            // DTD requires these
            if (bFromXML)
            {
                string strPrecision = "";
                string strScale = "";
                // A non-numeric precision or scale string makes Int32.Parse throw a
                // FormatException rather than giving a false return.
                if (XDSFlexProperty.PrecisionScaleStringsFromXML(property_node, ref strPrecision, ref strScale))
                {
                    if (strPrecision.Length > 0)
                    {
                        m_iPrecision = Int32.Parse( strPrecision);
                    }
                    if (strScale.Length > 0)
                    {
                        m_iScale = Int32.Parse( strScale);
                    }

                    // Replaces the empty dictionary from the constructor; if it comes back empty,
                    // the combo box will have no entries to pick.
                    m_dictLabelValue = XDSFlexProperty.MenuLabelsStringsFromXML(property_node);
                    if (m_dictLabelValue.Count > 0)
                    {
                        bFromXML = true;
                    }
                }
            }
            return bFromXML;
        }

        public bool XMLFromControls( ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // listbox not saved in XML, values in XML
            if (m_listBox.Items.Count > 0)
            {
                // Each list item is a label, and the value it maps to is written out. For example,
                // labels Low and High mapped to 1.5 and 9.0 under name rate give
                // <rate>1.5</rate><rate>9.0</rate>. A label with no dictionary entry is skipped,
                // and a label added twice is written twice.
                foreach (string strLabel in m_listBox.Items)
                {
                    string strValue = "";
                    if (m_dictLabelValue.TryGetValue( strLabel, out strValue))
                    {
                        string strTmpXML = string.Format("<{0}>{1}</{0}>",
                        this.m_strName,
                        strValue);
                        strXML += strTmpXML;
                    }
                }
            }
            else
            {
                // An empty list is an error only for a required property; otherwise the call
                // succeeds with an empty strXML.
                if (m_bRequired)
                {
                    strError = string.Format("At least one value of property named '{0}' is required.",
                    this.m_strLabel);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        // add clicked
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Adds the selected label itself, not its value; nothing checks whether the label is
            // already listed, so repeats are allowed.
            if (this.m_comboBox.SelectedItem != null) // Valid-Values-List element not required
            {
                this.m_listBox.Items.Add(this.m_comboBox.SelectedItem);
            }
        }

        // delete clicked
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no list row is selected, so the click then does nothing.
            if (this.m_listBox.SelectedIndex > -1)
            {
                this.m_listBox.Items.RemoveAt(this.m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Positions the controls from iY and returns iY advanced past them: 28 for the combo row
        /// plus the short margin, then the list box height plus the long margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            // create all controls
            m_labelRT = new RichTextBox();
            m_comboBox = new ComboBox();
            m_listBox = new ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            // add to the panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);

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
            // The label fills the gap up to the control column less 6 pixels; for example, a label
            // at 10 and controls at 150 give a width of 134.
            this.m_labelRT.Size = new System.Drawing.Size(this.m_iControlX - this.m_iLabelX - 6, 26);
            this.m_labelRT.TabIndex = 0;

            // can use string ot include <b></b> in the text but does not allow <red></red>
            // must use this way, bold label, red * if required
            if (this.m_bRequired)
            {
                this.m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }

            // The colour is set before each AppendText because it applies to text appended after
            // it, which gives a black label followed by a red asterisk.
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
            this.m_comboBox.Location = new System.Drawing.Point(this.m_iControlX, iY); // panel1
            this.m_comboBox.Name = "comboBox1";
            this.m_comboBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 28);
            this.m_comboBox.TabIndex = 1;

            // Only labels go into the combo box, in the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> pair in m_dictLabelValue)
            {
                m_comboBox.Items.Add(pair.Key);
            }

            // 
            // buttonAdd
            // 
            this.m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0); // left margin of 1
            this.m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonAdd.FlatAppearance.BorderSize = 0;
            this.m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // The + button sits 6 pixels right of the 256-wide combo box and 2 pixels higher; a
            // control column of 150 puts it at x 412.
            this.m_buttonAdd.Location = new System.Drawing.Point(this.m_iControlX + this.m_iMultiListBoxWidth + 6, iY - 2); // panel1
            this.m_buttonAdd.Name = "button2";
            this.m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            // The TabIndex values 0, 1, 4, 5 and 6 order the label, combo box, list box, + button
            // and - button.
            this.m_buttonAdd.TabIndex = 5; // tab order
            this.m_buttonAdd.Text = "+";
            this.m_buttonAdd.UseVisualStyleBackColor = true;
            this.m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

            iY += 28;

            iY += this.m_iShortMargin;

            // 
            // listBox1
            // 
            this.m_listBox.FormattingEnabled = true;
            this.m_listBox.ItemHeight = 20;
            this.m_listBox.Location = new System.Drawing.Point(this.m_iControlX, iY); // panel1
            this.m_listBox.Name = "listBox1";
            this.m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            this.m_listBox.TabIndex = 4; // tab order

            // 
            // buttonDelete
            // 
            this.m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.m_buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonDelete.FlatAppearance.BorderSize = 0;
            this.m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Uses the same x as + but lines up with the top of the list box, because iY has
            // already moved past the combo row.
            this.m_buttonDelete.Location = new System.Drawing.Point(this.m_iControlX + this.m_iMultiListBoxWidth + 6, iY - 2); // panel1
            this.m_buttonDelete.Name = "button3";
            this.m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            this.m_buttonDelete.TabIndex = 6; // tab order
            this.m_buttonDelete.Text = "-";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

            iY += m_iMultiListBoxHeight;

            iY += m_iLongMargin;

            // do this after(m_comboBox.Items.Add) so i can search by value 
            SetDefault();

            //
            // tooltip
            //
            m_toolTip = new ToolTip();
            // The tooltip is attached only to the combo box.
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(this.m_comboBox, "Type: Big Decimal Menu Multi");
        }

        /// <summary>
        /// The default is a value, not a label. It is matched against dictionary values, and the
        /// first matching label is selected; with no match nothing is selected. Selecting it does
        /// not add it to the list box, so it is written out only after the user clicks +.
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
        /// Removes and disposes every control CreateControls made, then nulls the fields; calling
        /// this before CreateControls, or twice, throws on the null fields.
        /// </summary>
        public void DeleteControls(
           ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_comboBox);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);

            // delete controls
            this.m_labelRT.Dispose();
            this.m_labelRT = null;
            this.m_comboBox.Dispose();
            this.m_comboBox = null;
            this.m_listBox.Dispose();
            this.m_listBox = null;
            this.m_buttonAdd.Dispose();
            this.m_buttonAdd = null;
            this.m_buttonDelete.Dispose();
            this.m_buttonDelete = null;
            this.m_toolTip.Dispose();
            this.m_toolTip = null;
        }
    }
}
