/*
 * Provides a single-line text field for a string property. FromXML reads the maximum size,
 * CreateControls builds the label and text box and seeds the text, and XMLFromControls wraps the
 * entered text in an element named after the property. For the title and summary names of one
 * specific property class, an empty default is replaced with text derived from the file path, and
 * the title can carry a time stamp. The extension split off in CreateControls is kept in
 * m_strExtension and re-attached on output, so the user edits only the base name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace ZenbeRix
{
    public class XDSFlexPropertyTypeString : XDSFlexPropertyTypeBase
    {
        /// <summary>
        /// Set by the constructor; it takes effect in XMLFromControls only for the title property
        /// of the checked class.
        /// </summary>
        public bool m_bUseTimeStamp;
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
        public ToolTip m_toolTip;

        /// <summary>
        /// Stays empty unless CreateControls split an extension off the file path; it is appended
        /// to whatever text is output, including user edits.
        /// </summary>
        public string m_strExtension;

        public XDSFlexPropertyTypeString(string strPropertyClass, bool bUseTimeStamp)
        {
            m_strPropertyClass = strPropertyClass;
            m_bUseTimeStamp = bUseTimeStamp; // only used when building new profiles
            m_strExtension = "";

            // used in subsequent calls to determine what to call in XDSFlexProperty class
            m_bMulti = false;
            m_bMenu = false;

            // control elements
            m_labelRT = null;
            m_textBox = null;
            m_toolTip = null;

            // from DTD
            m_iSize = 0;
        }

        public bool FromXML(XmlNode property_node)
        {
            // Returns the base parse result; a size of 0 or less is kept in m_iSize but does not
            // make the method fail.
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

            // Empty text produces no element at all, and it is an error only when the property is
            // required.
            if (this.m_textBox.Text.Length > 0)
            {
                string strTmp = System.Security.SecurityElement.Escape(this.m_textBox.Text);

                // if the user checked use timestamp
                // we don't check field read/write, etc
                // name = title
                if (m_bUseTimeStamp &&
                    m_strPropertyClass == "com.xerox.xcm.elf.Displayable" &&
                    m_strName == "title")
                {
                    // timestamp goes at the end of the name, before the file extension
                    DateTime now = DateTime.Now;
                    // The stamp is local time down to milliseconds in square brackets. It goes
                    // after the text and a space, and before the extension; for example, text scan
                    // with extension .pdf gives scan, a space, the bracketed stamp, then .pdf.
                    string strDate = now.ToString("[yyyy_MM_dd_HH_mm_ss_fff]");

                    strXML = string.Format("<{0}>{1} {2}{3}</{0}>", this.m_strName, strTmp, strDate, m_strExtension);
                }
                else
                {
                    // Without a stamp, the text and extension are joined directly; for example,
                    // scan and .pdf under name title give <title>scan.pdf</title>.
                    strXML = string.Format("<{0}>{1}{2}</{0}>", this.m_strName, strTmp, m_strExtension);
                }
            }
            else
            {
                if (m_bRequired)
                {
                    strError = string.Format("Setting the value of property named '{0}' is required.",
                    this.m_strLabel);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// strFilePath is used only to seed the title from the file name; iY comes back advanced by
        /// the 26-pixel row plus the long margin.
        /// </summary>
        public void CreateControls(
            ref Panel panel,
            string strFilePath,
            ref int iY)
        {
            // create all controls
            m_labelRT = new RichTextBox();
            m_textBox = new TextBox();

            // add to the panel
            panel.Controls.Add(m_labelRT);
            panel.Controls.Add(m_textBox);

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
            this.m_labelRT.Size = new System.Drawing.Size(this.m_iControlX - this.m_iLabelX - 6, 26);
            this.m_labelRT.TabIndex = 4;

            // can use string ot include <b></b> in the text but does not allow <red></red>
            // must use this way, bold label, red * if required
            if (this.m_bRequired)
            {
                this.m_labelRT.Font = new Font(Control.DefaultFont, FontStyle.Bold);
            }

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
            this.m_textBox.Location = new System.Drawing.Point(this.m_iControlX, iY);
            this.m_textBox.Name = "textBox1";
            this.m_textBox.Size = new System.Drawing.Size(m_iMultiListBoxWidth, 26);
            this.m_textBox.TabIndex = 1;
            // The size read from XML caps how many characters the user can type here.
            this.m_textBox.MaxLength = m_iSize;

            iY += 26;

            iY += this.m_iLongMargin;

            // called after class variables set from XML, or 
            // if m_strDefault is empty the type was processed in BasePropertiesFromXML if from the profile builder
            // else type = xs:string from XDSFlex config file
            SetDefault();

            // if m_strDefault from config file empty and creating profile
            // calling dialog has to check type=xs:string before it calls flexpropertytype*.SetDefault
            // the calling dialog has to use flexpropertytype.CurrentType
            // and if(typestring and property!=multi and bset doesn't contain name then check for default
            // //trying to keep this class scanner independant, scanner specific moved to inherited class
            if (m_strDefault == null ||
                m_strDefault != null && m_strDefault.Length == 0)
            {
                // This runs after SetDefault, so a configured default always wins. Only when the
                // default is null or empty does the title take the file name and the summary a
                // fixed text.
                if (m_strPropertyClass == "com.xerox.xcm.elf.Displayable")
                {
                    if (m_strName == "title")
                    {
                        // Path.GetExtension keeps the leading dot, so a path ending in doc.pdf
                        // puts doc in the box and .pdf in m_strExtension.
                        this.m_textBox.Text = Path.GetFileNameWithoutExtension(strFilePath);
                        m_strExtension = Path.GetExtension(strFilePath);
                    }
                    else if (m_strName == "summary")
                    {
                        this.m_textBox.Text = "OneTouch 4.6 scanned document";
                    }
                }
            }

            //
            // tooltip
            //
            m_toolTip = new ToolTip();
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.ShowAlways = true;
            // The tooltip shows the maximum length read from XML and is attached only to the text
            // box.
            string strToolTip = string.Format("Type: String\nMax length: {0}",
                this.m_iSize
                );
            m_toolTip.SetToolTip(this.m_textBox, strToolTip);
        }

        public void SetDefault()
        {
            // Overwrites the text box only when a non-empty default exists.
            if (m_strDefault != null &&
                m_strDefault.Length > 0)
            {
                m_textBox.Text = m_strDefault;
            }
        }

        /// <summary>
        /// Must follow CreateControls, because it disposes the controls and tooltip made there and
        /// then nulls the fields.
        /// </summary>
        public void DeleteControls(
           ref Panel panel)
        {
            // remove from panel
            panel.Controls.Remove(m_labelRT);
            panel.Controls.Remove(m_textBox);

            // delete controls
            this.m_labelRT.Dispose();
            this.m_labelRT = null;
            this.m_textBox.Dispose();
            this.m_textBox = null;
            this.m_toolTip.Dispose();
            this.m_toolTip = null;
        }
    }
}
