/*
 * Collects several free-text values for one string property. The user types into a text box, +
 * copies the text into a list box, and - removes the selected row. XMLFromControls repeats the
 * property's element once per list row, in list order. FromXML supplies the size that caps each
 * typed entry. CreateControls must run before the click handlers, SetDefault, XMLFromControls or
 * DeleteControls, all of which use its controls, and it advances the caller's iY past the text row
 * and the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeStringMulti : XDSFlexPropertyTypeBase
    {
        /// <summary>
        /// Maximum characters per entry, applied to the text box in CreateControls; it is 0 until
        /// FromXML reads it.
        /// </summary>
        public int m_iSize; // from DTD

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
        public TextBox m_textBox;
        public ListBox m_listBox;
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;
        public ToolTip m_toolTip;

        /// <summary>
        /// Multi true and menu false tell callers that this property takes many typed values rather
        /// than menu picks.
        /// </summary>
        public XDSFlexPropertyTypeStringMulti(string strPropertyClass)
        {
            m_strPropertyClass = strPropertyClass;
            // used in subsequent calls to determine what to call in XDSFlexProperty class
            m_bMulti = true;
            m_bMenu = false;

            // control elements
            m_labelRT = null;
            m_textBox = null;
            m_listBox = null;
            m_buttonAdd = null;
            m_buttonDelete = null;
            m_toolTip = null;

            // from DTD
            m_iSize = 0;
        }

        public bool FromXML(XmlNode property_node)
        {
            // The return value is whatever the base parse gave; the size read below does not
            // change it.
            bool bFromXML = BasePropertiesFromXML(property_node);

            // new properties

            // DTD requires this
            if (bFromXML)
            {
                m_iSize = XDSFlexProperty.SizeOfStringFromXML(property_node);
                if (m_iSize > 0)
                {
                    bFromXML = true;
                }
            }
            return bFromXML;
        }

        public bool XMLFromControls(ref string strXML, ref string strError)
        {
            bool bSuccess = true;
            strXML = "";

            // listbox not saved in XML, values in XML
            if (m_listBox.Items.Count > 0)
            {
                // Each row becomes its own element, with the text escaped for XML; for example,
                // rows a and b under name keyword give <keyword>a</keyword><keyword>b</keyword>.
                foreach (string strItem in m_listBox.Items)
                {
                    string strTmpXML = string.Format("<{0}>{1}</{0}>",
                        this.m_strName,
                        System.Security.SecurityElement.Escape(strItem));
                    strXML += strTmpXML;
                }
            }
            else
            {
                // An empty list fails only for a required property; otherwise strXML stays empty
                // and the call succeeds.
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
            // Empty text is ignored. The text box is not cleared after adding, so repeated clicks
            // add the same text again.
            if (this.m_textBox.Text.Length > 0) // Valid-Values-List element not required
            {
                this.m_listBox.Items.Add(this.m_textBox.Text);
            }
        }

        // delete clicked
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // With no row selected, SelectedIndex is -1 and nothing is removed.
            if (this.m_listBox.SelectedIndex > -1)
            {
                this.m_listBox.Items.RemoveAt(this.m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Puts the label and text box on the first row with + beside it, then the list box below
        /// with - beside its top. iY grows by 26 plus the short margin, then by the list height
        /// plus the long margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            // create all controls
            m_labelRT = new RichTextBox();
            m_textBox = new TextBox();
            m_listBox = new ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            // add to the panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_textBox);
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
            // The label width is the gap up to the control column less 6 pixels.
            this.m_labelRT.Size = new System.Drawing.Size(this.m_iControlX - this.m_iLabelX - 6, 26);
            this.m_labelRT.TabIndex = 0;

            // can use string ot include <b></b> in the text but does not allow <red></red>
            // must use this way, bold label, red * if required
            if (this.m_bRequired)
            {
                this.m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }

            // The colour is set before each AppendText so that the label text is black and the
            // required asterisk red.
            this.m_labelRT.SelectionColor = Color.Black;
            this.m_labelRT.AppendText(this.m_strLabel);

            if (this.m_bRequired)
            {
                this.m_labelRT.SelectionColor = Color.Red;
                this.m_labelRT.AppendText(" *");
            }

            // 
            // textBox1
            // 
            this.m_textBox.Location = new System.Drawing.Point(this.m_iControlX, iY); // panel1
            this.m_textBox.Name = "textBox1";
            this.m_textBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 26);
            this.m_textBox.TabIndex = 1;
            // This caps the length of a single entry; the number of entries in the list has no
            // limit here.
            this.m_textBox.MaxLength = m_iSize;

            // 
            // buttonAdd
            // 
            this.m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0); // left margin of 1
            this.m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonAdd.FlatAppearance.BorderSize = 0;
            this.m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Places + 6 pixels right of the 256-wide text box and 2 pixels up; a control column
            // of 150 gives x 412.
            this.m_buttonAdd.Location = new System.Drawing.Point(this.m_iControlX + this.m_iMultiListBoxWidth + 6, iY - 2); // panel1
            this.m_buttonAdd.Name = "button2";
            this.m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            this.m_buttonAdd.TabIndex = 5; // tab order
            this.m_buttonAdd.Text = "+";
            this.m_buttonAdd.UseVisualStyleBackColor = true;
            this.m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);

            // 26 matches the text box height, slightly less than the 28 used for combo rows in the
            // menu types.
            iY += 26;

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
            // Uses the same x as +, but on the list box's row, because iY has already moved down.
            this.m_buttonDelete.Location = new System.Drawing.Point(this.m_iControlX + this.m_iMultiListBoxWidth + 6, iY - 2); // panel1
            this.m_buttonDelete.Name = "button3";
            this.m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            this.m_buttonDelete.TabIndex = 6; // tab order
            this.m_buttonDelete.Text = "-";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

            iY += m_iMultiListBoxHeight;

            iY += m_iLongMargin;

            SetDefault();

            //
            // tooltip
            //
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            string strToolTip = string.Format("Type: String Multi\nMax length: {0}",
                this.m_iSize
                );
            // Only the text box carries the tooltip, which shows the size limit.
            m_toolTip.SetToolTip(this.m_textBox, strToolTip);

        }

        /// <summary>
        /// The default only pre-fills the text box. It never reaches the list box, so it is written
        /// out only after the user clicks +.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null &&
                m_strDefault.Length > 0)
            {
                m_textBox.Text = m_strDefault;
            }
        }

        /// <summary>
        /// Removes and disposes everything CreateControls made, then nulls the fields; calling this
        /// without a prior CreateControls throws on the null fields.
        /// </summary>
        public void DeleteControls(
           ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_textBox);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);

            // delete controls
            this.m_labelRT.Dispose();
            this.m_labelRT = null;
            this.m_textBox.Dispose();
            this.m_textBox = null;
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
