/*
 * Lets a user build a list of floating-point values for one property: a numeric box with an add
 * button above a list box with a delete button, all on a WinForms panel. FromXML reads the base
 * fields and optional bounds, widening the decimal scale to match, and CreateControls sets up the
 * box from those values. The add handler copies the box's number into the list as fixed text, and
 * XMLFromControls writes one element per listed item. The list, not the numeric box, is what gets
 * saved. FromXML runs before CreateControls because the box's range and decimals are copied from
 * the fields once.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeFloatMulti : XDSFlexPropertyTypeBase
    {
        // Precision value
        public Int32 m_iPrecision;

        // Scale value
        public Int32 m_iScale;

        // Maximum value
        public double m_dblMax;

        // Minimum value
        public double m_dblMin;

        // Controls

        // Label RichTextBox
        public RichTextBox m_labelRT;

        // Numeric
        public NumericUpDown m_numericUpDown;

        // ListBox
        public ListBox m_listBox;

        // Tool tip
        public ToolTip m_toolTip;

        // Buttons
        public RoundButton m_buttonAdd;
        public RoundButton m_buttonDelete;

        public XDSFlexPropertyTypeFloatMulti(string strPropertyClass)
        {
            // This property type enumeration.
            m_strPropertyClass = strPropertyClass;

            // Property is a multi type.
            m_bMulti = true;

            // Property is a menu type.
            m_bMenu = false;

            // Controls
            m_labelRT = null;
            m_numericUpDown = null;
            m_listBox = null;
            m_buttonAdd = null;
            m_buttonDelete = null;
            m_toolTip = null;

            // Minimum and maximum values.
            // Set defaults.
            m_iScale = 2;
            // These are the same defaults as the single float type: scale 2, precision 22, and
            // bounds of about ±1e20 from (10^22 − 1) / 10^2.
            m_iPrecision = 20 + m_iScale; //18,2,NoCommas,NoTrailing->0.2
            double dblPrecision = Math.Pow(10, m_iPrecision);
            dblPrecision -= 1;
            m_dblMax = dblPrecision / Math.Pow(10, m_iScale);
            m_dblMin = m_dblMax * -1;
        }

        public Boolean FromXML(XmlNode property_node)
        {
            // Bounds are read only after the base fields parse. The result is then true whether or
            // not bounds were found, and an empty bound keeps its default.
            Boolean bRV = BasePropertiesFromXML(property_node);

            // Do derived class specific parsing.
            if (bRV == true)
            {
                // Min And Max.
                string strMin = "";
                string strMax = "";

                if (XDSFlexProperty.MinMaxStringsFromXML(property_node, ref strMin, ref strMax) == true)
                {
                    if (strMin.Length > 0)
                    {
                        // Determine the scale.
                        Int32 iScale = 0;
                        // Counts the characters after the first '.', so "0.0005" gives 4, raising
                        // the scale to 4 and the precision to 24. A bound with fewer decimals
                        // never lowers the scale.
                        Boolean bGotDecimal = false;
                        for (int i = 0; i < strMin.Length; i++)
                        {
                            if (bGotDecimal == true)
                            {
                                iScale += 1;
                            }
                            if (strMin[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }
                        if (iScale > m_iScale)
                        {
                            m_iScale = iScale;
                            m_iPrecision = 20 + m_iScale;
                        }

                        // The invariant culture makes '.' the separator; double.Parse throws on
                        // text that is not a number.
                        m_dblMin = double.Parse(strMin, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (strMax.Length > 0)
                    {
                        // Determine the scale.
                        Int32 iScale = 0;
                        Boolean bGotDecimal = false;
                        for (int i = 0; i < strMax.Length; i++)
                        {
                            if (bGotDecimal == true)
                            {
                                iScale += 1;
                            }
                            if (strMax[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }
                        if (iScale > m_iScale)
                        {
                            m_iScale = iScale;
                            m_iPrecision = 20 + m_iScale;
                        }

                        m_dblMax = double.Parse(strMax, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    bRV = true;
                }
            }

            return bRV;
        }


        /// <summary>
        /// Writes each list item verbatim, in list order, as its own element. Items are already
        /// formatted by the add handler, and duplicates are kept, so ["1.50", "1.50"] gives two
        /// identical &lt;name&gt;1.50&lt;/name&gt; elements.
        /// </summary>
        public Boolean XMLFromControls(ref string strXML, ref string strError)
        {
            // First, did we have a valid collection before control initialization?
            Boolean bRV = true;

            // XML Element.
            strXML = "";

            // Were any items added to the multi list?
            if (m_listBox.Items.Count > 0)
            {
                foreach (string strItem in m_listBox.Items)
                {
                    string strElement = string.Format(
                        "<{0}>{1}</{0}>",
                        m_strName,
                        strItem);

                    // Concatenate.
                    strXML += strElement;
                }
            }
            else if (m_bRequired == true)
            {
                // Only a required property with an empty list fails; a number left in the numeric
                // box without pressing Add does not count.
                strError = string.Format("At least one value of property named '{0}' is required.",
                    m_strLabel);
                bRV = false;
            }

            return bRV;
        }


        // Event: Add Clicked.
        private void buttonAdd_Click(System.Object sender, System.EventArgs e)
        {
            // Empty text in the box's edit part, Controls[1], means nothing was entered, since
            // CreateControls blanks it and Value always holds some number.
            if (m_numericUpDown.Controls[1].Text.Length > 0)
            {
                // The value as it stands, with a decimal point whatever the culture.
                decimal decValue = m_numericUpDown.Value;
                // Builds the custom format "0." followed by m_iScale zeros, which is "0.00" at
                // scale 2. The scale is at least 2, so the format always has decimals.
                string strValue = "0.";
                for(int i=0; i< m_iScale; i++)
                {
                    strValue += "0";
                }

                // The invariant culture keeps '.' in the stored text, so 3.5 at scale 2 is added
                // as "3.50", the form XMLFromControls writes unchanged. The same value can be
                // added more than once.
                m_listBox.Items.Add(decValue.ToString(strValue, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        // Event: Delete Clicked.
        private void buttonDelete_Click(System.Object sender, System.EventArgs e)
        {
            // Does nothing when no item is selected.
            if (m_listBox.SelectedIndex > -1)
            {
                m_listBox.Items.RemoveAt(m_listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Lays out two rows from iY: the numeric box with the add button, then, after the short
        /// margin, the list with the delete button. iY ends advanced by 26 + short margin + list
        /// height + long margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            m_labelRT = new System.Windows.Forms.RichTextBox();
            m_numericUpDown = new System.Windows.Forms.NumericUpDown();
            m_listBox = new System.Windows.Forms.ListBox();
            m_buttonAdd = new RoundButton();
            m_buttonDelete = new RoundButton();

            // Add to panel.
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_numericUpDown);
            panel.Controls.Add(m_listBox);
            panel.Controls.Add(m_buttonAdd);
            panel.Controls.Add(m_buttonDelete);

            // label1.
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
            if (m_bRequired == true)
            {
                m_labelRT.Font = new System.Drawing.Font(
                    Control.DefaultFont, System.Drawing.FontStyle.Bold);
            }
            // Setting SelectionColor before each append gives a black label and, when the property
            // is required, a red " *" in bold.
            m_labelRT.SelectionColor = System.Drawing.Color.Black;
            m_labelRT.AppendText(m_strLabel);
            if (m_bRequired == true)
            {
                m_labelRT.SelectionColor = System.Drawing.Color.Red;
                m_labelRT.AppendText(" *");
            }
            m_numericUpDown.Location = new System.Drawing.Point(m_iControlX, iY);
            m_numericUpDown.Name = "numericUpDown1";
            m_numericUpDown.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 26);
            m_numericUpDown.TabIndex = 1;
            // Range, decimals and step come from FromXML's values, so the step is 0.01 at scale 2
            // and 0.001 at scale 3.
            m_numericUpDown.Maximum = (decimal)m_dblMax;
            m_numericUpDown.Minimum = (decimal)m_dblMin;
            m_numericUpDown.DecimalPlaces = m_iScale;
            m_numericUpDown.Increment = (decimal)(1.0 / Math.Pow(10, m_iScale));

            // Hack to blank out the numeric box.
            m_numericUpDown.Controls[1].ResetText();


            // button2.
            // 
            m_buttonAdd.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonAdd.FlatAppearance.BorderSize = 0;
            m_buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Each button sits 6 pixels right of the input column and 2 pixels above its row, so
            // the 25-pixel button lines up with the row.
            m_buttonAdd.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonAdd.Name = "button2";
            m_buttonAdd.Size = new System.Drawing.Size(25, 25);
            m_buttonAdd.TabIndex = 5;
            m_buttonAdd.Text = "+";
            m_buttonAdd.UseVisualStyleBackColor = true;
            // The handler is attached once per CreateControls call, on a newly created button each
            // time.
            m_buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            iY += 26;

            iY += m_iShortMargin;


            // listBox1.
            // 
            m_listBox.FormattingEnabled = true;
            m_listBox.ItemHeight = 20;
            m_listBox.Location = new System.Drawing.Point(m_iControlX, iY);
            m_listBox.Name = "listBox1";
            m_listBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, m_iMultiListBoxHeight);
            m_listBox.TabIndex = 4;

            // button3.
            // 
            m_buttonDelete.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
            m_buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_buttonDelete.FlatAppearance.BorderSize = 0;
            m_buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            m_buttonDelete.Location = new System.Drawing.Point(m_iControlX + m_iMultiListBoxWidth + 6, iY - 2);
            m_buttonDelete.Name = "button3";
            m_buttonDelete.Size = new System.Drawing.Size(25, 25);
            m_buttonDelete.TabIndex = 6;
            m_buttonDelete.Text = "-";
            m_buttonDelete.UseVisualStyleBackColor = true;
            m_buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // The delete button is aligned with the top of the list, and iY moves by the full list
            // height.
            iY += m_iMultiListBoxHeight;


            // Long margin.
            iY += m_iLongMargin;


            // Set default value if present.
            SetDefault();

            // Tool tip.
            m_toolTip = new ToolTip();

            // Set up the delays for the ToolTip.
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            // Force the ToolTip text to be displayed whether or not the form is active.
            m_toolTip.ShowAlways = true;

            // Set up the ToolTip text for the numeric box.
            string strFormat = string.Format("N{0}", m_iScale);
            // The tooltip shows the bounds with the N format in the current culture, which may use
            // separators that the stored invariant text does not.
            string strDisplayType = string.Format(
                "Type: Float Multi\nMin: {0}\nMax: {1}",
                m_dblMin.ToString(strFormat),
                m_dblMax.ToString(strFormat));
            m_toolTip.SetToolTip(m_numericUpDown, strDisplayType);
        }

        /// <summary>
        /// Prefills only the numeric box, not the list, so a default reaches the XML only after the
        /// user presses Add. An unreadable or out-of-range default leaves the box blank. This runs
        /// after the range is set, so the check matches the box.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                double dblVal = 0.0;
                // Convert to double, within min and max
                if (double.TryParse(m_strDefault, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dblVal) == true
                    && dblVal >= m_dblMin && dblVal <= m_dblMax)
                {
                    m_numericUpDown.Value = (decimal)dblVal;
                }
            }
        }

        /// <summary>
        /// Must follow CreateControls; it removes all five controls from the panel, disposes them
        /// and the tooltip, and nulls every control field.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            // Remove from panel.
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_numericUpDown);
            panel.Controls.Remove(m_listBox);
            panel.Controls.Remove(m_buttonAdd);
            panel.Controls.Remove(m_buttonDelete);

            // Dispose of any controls.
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
