using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeBigDecimal : XDSFlexPropertyTypeBase
	{
		public int m_iPrecision;
		public int m_iScale;
		public RichTextBox m_labelRT;
		public NumericUpDown m_numericUpDown;
		public ToolTip m_toolTip;

		public XDSFlexPropertyTypeBigDecimal ( string strPropertyClass )
		{
			m_strPropertyClass = strPropertyClass;
			m_bMulti = false;
			m_bMenu = false;

			m_iPrecision = 0;
			m_iScale = 0;

			m_labelRT = null;
			m_numericUpDown = null;
			m_toolTip = null;
		}

		public bool FromXML ( XmlNode property_node )
		{
			bool bSuccess = BasePropertiesFromXML ( property_node );

			if ( bSuccess )
			{
				string strPrecision = "";
				string strScale = "";
				if ( XDSFlexProperty.PrecisionScaleStringsFromXML ( property_node, ref strPrecision, ref strScale ) )
				{
					if ( strPrecision.Length > 0 )
					{
						m_iPrecision = int.Parse ( strPrecision );
					}
					if ( strScale.Length > 0 )
					{
						m_iScale = int.Parse ( strScale );
					}
					bSuccess = true;
				}
			}

			return bSuccess;
		}

		public bool XMLFromControls ( ref string strXML, ref string strError )
		{
			bool bSuccess = true;
			strXML = "";

			if ( m_numericUpDown.Controls [ 1 ].Text.Length > 0 )
			{
				string strValue = m_numericUpDown.Value.ToString ( "F" + m_iScale, System.Globalization.CultureInfo.InvariantCulture );
				strXML = string.Format ( "<{0}>{1}</{0}>", m_strName, strValue );
			}
			else
			{
				if ( m_bRequired == true )
				{
					strError = string.Format ( "Setting the value of property named '{0}' is required.", m_strLabel );
					bSuccess = false;
				}
			}

			return bSuccess;
		}

		public void CreateControls ( ref Panel panel, ref int iY )
		{
			m_labelRT = new RichTextBox ();
			m_numericUpDown = new NumericUpDown ();

			panel.Controls.Add ( m_labelRT );
			panel.Controls.Add ( m_numericUpDown );

			m_labelRT.BackColor = SystemColors.Control;
			m_labelRT.BorderStyle = BorderStyle.None;
			m_labelRT.DetectUrls = false;
			m_labelRT.Enabled = false;
			m_labelRT.Location = new System.Drawing.Point ( m_iLabelX, iY );
			m_labelRT.Multiline = false;
			m_labelRT.Name = "label1";
			m_labelRT.ReadOnly = true;
			m_labelRT.ScrollBars = RichTextBoxScrollBars.None;
			m_labelRT.Size = new System.Drawing.Size ( m_iControlX - m_iLabelX - 6, 26 );
			m_labelRT.TabIndex = 0;
			if ( m_bRequired == true )
			{
				m_labelRT.Font = new Font ( Control.DefaultFont, FontStyle.Bold );
			}
			m_labelRT.SelectionColor = Color.Black;
			m_labelRT.AppendText ( m_strLabel );
			if ( m_bRequired == true )
			{
				m_labelRT.SelectionColor = Color.Red;
				m_labelRT.AppendText ( " *" );
			}

			m_numericUpDown.Location = new Point ( m_iControlX, iY );
			m_numericUpDown.Name = "numericUpDown1";
			m_numericUpDown.Size = new Size ( m_iMultiListBoxWidth, 26 );
			m_numericUpDown.TabIndex = 1;
			double dMaxMin = ( Math.Pow ( 10, m_iPrecision ) - 1 ) / Math.Pow ( 10, m_iScale );
			m_numericUpDown.Maximum = dMaxMin < (double) decimal.MaxValue ? (decimal) dMaxMin : decimal.MaxValue;
			m_numericUpDown.Minimum = - m_numericUpDown.Maximum;
			m_numericUpDown.DecimalPlaces = m_iScale;
			m_numericUpDown.Increment = (decimal) ( 1 / Math.Pow ( 10, m_iScale ) );
			m_numericUpDown.Controls [ 1 ].ResetText ();

			iY += 26;
			iY += m_iLongMargin;

			SetDefault ();

			m_toolTip = new ToolTip ();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;
			string strToolTip = string.Format ( "Type: Big Decimal\nPrecision: {0}\nScale: {1}", m_iPrecision, m_iScale );
			m_toolTip.SetToolTip ( m_numericUpDown, strToolTip );
		}

		public void SetDefault ()
		{
			if ( m_strDefault != null && m_strDefault.Length > 0 )
			{
				double dValue = 0;
				if ( double.TryParse ( m_strDefault, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue ) == true )
				{
					m_numericUpDown.Value = (decimal) dValue;
				}
			}
		}

		public void DeleteControls ( ref Panel panel )
		{
			panel.Controls.Remove ( m_labelRT );
			panel.Controls.Remove ( m_numericUpDown );

			m_labelRT.Dispose ();
			m_labelRT = null;
			m_numericUpDown.Dispose ();
			m_numericUpDown = null;
			m_toolTip.Dispose ();
			m_toolTip = null;
		}
	}
}
