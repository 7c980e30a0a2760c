/*
 * Lets a user edit one floating-point property through a label and a numeric box on a WinForms
 * panel. FromXML reads the base fields and then the optional bounds, widening the decimal scale to
 * match the bounds' decimals. CreateControls copies those bounds and that scale into a new numeric
 * box once and adds both controls to the caller's panel. XMLFromControls writes the entered number
 * back as one element, and DeleteControls removes and disposes the controls. FromXML therefore
 * runs before CreateControls, and DeleteControls only after it, since the control fields are null
 * outside that span.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeFloat : XDSFlexPropertyTypeBase
    {
        // Minimum value
        public double m_dblMin;

        // Maximum value
        public double m_dblMax;

        // Precision value
        public Int32 m_iPrecision;

        // Scale value
        public Int32 m_iScale;


        // Controls

        // Label RichTextBox
        public RichTextBox m_labelRT;

        // Numeric
        public NumericUpDown m_numericUpDown;

        // Tool tip
        public ToolTip m_toolTip;

        public XDSFlexPropertyTypeFloat(string strPropertyClass)
        {
            // This property type enumeration.
            m_strPropertyClass = strPropertyClass;

            // Property is a multi type.
            m_bMulti = false;

            // Property is a menu type.
            m_bMenu = false;

            // Minimum and maximum values.
            // Set defaults.
            m_iScale = 2;
            // The default scale is 2 decimal places, which FromXML can raise but never lower, and
            // the precision follows as 20 plus the scale, here 22.
            m_iPrecision = 20 + m_iScale; //18,2,NoCommas,NoTrailing->0.2
            // With the defaults the maximum is (10^22 − 1) / 10^2, roughly 1e20, and the minimum
            // is its negative, so a property without bounds still gets a finite range that fits
            // the numeric box's decimal Maximum and Minimum.
            double dblPrecision = Math.Pow(10, m_iPrecision);
            dblPrecision -= 1;
            m_dblMax = dblPrecision / Math.Pow(10, m_iScale);
            m_dblMin = m_dblMax * -1;

            // Controls
            m_labelRT = null;
            m_numericUpDown = null;
            m_toolTip = null;
        }

        public Boolean FromXML(XmlNode property_node)
        {
            // When the base fields fail, the bounds are not read and false is returned. When they
            // succeed, the result stays true whether or not MinMaxStringsFromXML finds bounds, and
            // any bound it leaves empty keeps its default.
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
                        // Counts the characters after the first '.', so "-1.250" gives 3, which
                        // raises the scale from 2 to 3 and the precision to 23, while "10" gives 0
                        // and leaves the scale as it is.
                        Boolean bGotDecimal = false;
                        for(int i=0; i < strMin.Length; i++)
                        {
                            if(bGotDecimal == true)
                            {
                                iScale += 1;
                            }
                            if(strMin[i] == '.')
                            {
                                bGotDecimal = true;
                            }
                        }
                        if (iScale > m_iScale)
                        {
                            m_iScale = iScale;
                            m_iPrecision = 20 + m_iScale;
                        }

                        // The invariant culture makes '.' the decimal separator whatever the
                        // user's settings; double.Parse throws rather than returning false when
                        // the text is not a number.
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
                        // Each bound can only raise the scale, so the final scale is the largest
                        // of 2 and the decimal counts of both strings; for example, min "0.5" and
                        // max "9.125" give 3.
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


        public Boolean XMLFromControls(ref string strXML, ref string strError)
        {
            Boolean bRV = true;

            // XML Element.
            strXML = "";
            // Controls[1] is the box's text-entry part, which CreateControls blanks, so empty text
            // means nothing was entered; Value alone cannot show this because it always holds a
            // number.
            if(m_numericUpDown.Controls[1].Text.Length > 0)
            {
                // This writes fixed-point text with exactly m_iScale decimals in the invariant
                // culture, so 3.5 at scale 2 becomes "3.50" and the element reads
                // <name>3.50</name>.
                string strVal = m_numericUpDown.Value.ToString("F" + m_iScale, System.Globalization.CultureInfo.InvariantCulture);
                strXML = string.Format(
                    "<{0}>{1}</{0}>",
                    m_strName,
                    strVal);
            }
            else if(m_bRequired == true)
            {
                // strError is written only on this path; an empty optional box returns true with
                // strXML left empty.
                strError = string.Format("Setting the value of property named '{0}' is required.",
                    m_strLabel);
                bRV = false;
            }
            return bRV;
        }

        /// <summary>
        /// Builds the controls at row iY and moves iY past them by the row height and the long
        /// margin, so the caller can place the next property below.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            ref int iY)
        {
            // Label.
            m_labelRT = new System.Windows.Forms.RichTextBox();

            // Numeric box.
            m_numericUpDown = new System.Windows.Forms.NumericUpDown();

            // Add to panel.
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_numericUpDown);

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
            if(m_bRequired == true)
            {
                m_labelRT.Font = new System.Drawing.Font(
                    Control.DefaultFont, System.Drawing.FontStyle.Bold);
            }
            // Setting SelectionColor before each AppendText colors only the appended text, giving
            // a black label and, for a required property, a red " *" after it in bold.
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
            m_numericUpDown.Maximum = (decimal)m_dblMax;
            m_numericUpDown.Minimum = (decimal)m_dblMin;
            m_numericUpDown.DecimalPlaces = m_iScale;
            // One step changes the value by one unit in the last shown decimal: 0.01 at scale 2,
            // 0.001 at scale 3.
            m_numericUpDown.Increment = (decimal)(1.0 / Math.Pow(10, m_iScale));

            // Hack to blank out the numeric box.
            m_numericUpDown.Controls[1].ResetText();

            // SetDefault runs after the range is set and the text is blanked, so a valid default
            // both passes its range check and refills the box.
            iY += 26;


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
            // The N format uses the current culture with group separators, unlike the invariant
            // text written to XML, and shows the same number of decimals as the box.
            string strDisplayType = string.Format(
                "Type: Float\nMin: {0}\nMax: {1}",
                m_dblMin.ToString(strFormat),
                m_dblMax.ToString(strFormat));
            m_toolTip.SetToolTip(m_numericUpDown, strDisplayType);
        }

        /// <summary>
        /// Puts the default into the numeric box only when it parses as a number and lies within
        /// the bounds. A missing, unreadable or out-of-range default, such as "5" with bounds 0 to
        /// 3, leaves the box blank.
        /// </summary>
        public void SetDefault()
        {
            if (m_strDefault != null && m_strDefault.Length > 0)
            {
                double dblVal = 0.0;
                // Convert to double, within min and max
                if(double.TryParse(m_strDefault, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dblVal) == true
                    && dblVal >= m_dblMin && dblVal <= m_dblMax)
                {
                    m_numericUpDown.Value = (decimal)dblVal;
                }
            }
        }


        /// <summary>
        /// Must follow CreateControls, since it calls members on every control field before setting
        /// them back to null.
        /// </summary>
        public void DeleteControls(ref Panel panel)
        {
            // Remove from panel.
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_numericUpDown);

            // Dispose of any controls.
            m_labelRT.Dispose();
            m_labelRT = null;
            m_numericUpDown.Dispose();
            m_numericUpDown = null;
            m_toolTip.Dispose();
            m_toolTip = null;
        }
    }
}
