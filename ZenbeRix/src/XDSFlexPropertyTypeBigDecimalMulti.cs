using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;
using System.Drawing;

namespace ZenbeRix
{
	public class XDSFlexPropertyTypeBigDecimalMulti : XDSFlexPropertyTypeBase
	{
		public int m_iPrecision;
		public int m_iScale;
		public RichTextBox m_labelRT;
		public NumericUpDown m_numericUpDown;
		public ListBox m_listBox;
		public RoundButton m_buttonAdd;
		public RoundButton m_buttonDelete;
		public ToolTip m_toolTip;

		public XDSFlexPropertyTypeBigDecimalMulti ( string strPropertyClass )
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

			m_iPrecision = 0;
			m_iScale = 0;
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

			if ( m_listBox.Items.Count > 0 )
			{
				foreach ( string item in m_listBox.Items )
				{
					string strXMLelement = string.Format ( "<{0}>{1}</{0}>", m_strName, item );
					strXML += strXMLelement;
				}
			}
			else
			{
				if ( m_bRequired == true )
				{
					strError = string.Format ( "At least one value of property named '{0}' is required.", m_strLabel );
					bSuccess = false;
				}
			}
			return bSuccess;
		}

		private void buttonAdd_Click ( object sender, System.EventArgs e )
		{
			if ( m_numericUpDown.Controls [ 1 ].Text.Length > 0 )
			{
				decimal dValue = m_numericUpDown.Value;
				string sFormat = "0.";
				for ( int i = 0; i < m_iScale; i ++ )
				{
					sFormat += "0";
				}
				m_listBox.Items.Add ( dValue.ToString ( sFormat, System.Globalization.CultureInfo.InvariantCulture ) );
			}
		}

		private void buttonDelete_Click ( object sender, System.EventArgs e )
		{
			if ( m_listBox.SelectedIndex > -1 )
			{
				m_listBox.Items.RemoveAt ( m_listBox.SelectedIndex );
			}
		}

		public void CreateControls ( ref Panel panel, ref int iY )
		{
			m_labelRT = new RichTextBox ();
			m_numericUpDown = new NumericUpDown ();
			m_listBox = new ListBox ();
			m_buttonAdd = new RoundButton ();
			m_buttonDelete = new RoundButton ();

			panel.Controls.Add ( m_labelRT );
			panel.Controls.Add ( m_numericUpDown );
			panel.Controls.Add ( m_listBox );
			panel.Controls.Add ( m_buttonAdd );
			panel.Controls.Add ( m_buttonDelete );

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

			m_buttonAdd.Margin = new System.Windows.Forms.Padding ( 1, 0, 0, 0 );
			m_buttonAdd.FlatStyle = FlatStyle.Flat;
			m_buttonAdd.FlatAppearance.BorderSize = 0;
			m_buttonAdd.Font = new Font ( "Microsoft Sans Serif", 11.0f, ( FontStyle.Bold ), GraphicsUnit.Point, ( (byte) ( 0 ) ) );
			m_buttonAdd.Location = new Point ( m_iControlX + m_iMultiListBoxWidth + 6, iY - 2 );
			m_buttonAdd.Name = "button2";
			m_buttonAdd.Size = new System.Drawing.Size ( 25, 25 );
			m_buttonAdd.TabIndex = 5;
			m_buttonAdd.Text = "+";
			m_buttonAdd.UseVisualStyleBackColor = true;
			m_buttonAdd.Click += new System.EventHandler ( buttonAdd_Click );

			iY += 26;
			iY += m_iShortMargin;

			m_listBox.FormattingEnabled = true;
			m_listBox.ItemHeight = 20;
			m_listBox.Location = new Point ( m_iControlX, iY );
			m_listBox.Name = "listBox1";
			m_listBox.Size = new Size ( m_iMultiListBoxWidth, m_iMultiListBoxHeight );
			m_listBox.TabIndex = 4;

			m_buttonDelete.Margin = new System.Windows.Forms.Padding ( 1, 0, 0, 0 );
			m_buttonDelete.FlatStyle = FlatStyle.Flat;
			m_buttonDelete.FlatAppearance.BorderSize = 0;
			m_buttonDelete.Font = new Font ( "Microsoft Sans Serif", 12.0f, ( FontStyle.Bold ), GraphicsUnit.Point, ( (byte) ( 0 ) ) );
			m_buttonDelete.Location = new Point ( m_iControlX + m_iMultiListBoxWidth + 6, iY - 2 );
			m_buttonDelete.Name = "button3";
			m_buttonDelete.Size = new System.Drawing.Size ( 25, 25 );
			m_buttonDelete.TabIndex = 6;
			m_buttonDelete.Text = "-";
			m_buttonDelete.UseVisualStyleBackColor = true;
			m_buttonDelete.Click += new System.EventHandler ( buttonDelete_Click );

			iY += m_iMultiListBoxHeight;
			iY += m_iLongMargin;

			SetDefault ();

			m_toolTip = new ToolTip ();
			m_toolTip.AutoPopDelay = 5000;
			m_toolTip.InitialDelay = 1000;
			m_toolTip.ReshowDelay = 500;
			m_toolTip.ShowAlways = true;
			string strToolTip = string.Format ( "Type: Big Decimal Multi\nPrecision: {0}\nScale: {1}", m_iPrecision, m_iScale );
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
			panel.Controls.Remove ( m_listBox );
			panel.Controls.Remove ( m_buttonAdd );
			panel.Controls.Remove ( m_buttonDelete );

			m_labelRT.Dispose ();
			m_labelRT = null;
			m_numericUpDown.Dispose ();
			m_numericUpDown = null;
			m_listBox.Dispose ();
			m_listBox = null;
			m_buttonAdd.Dispose ();
			m_buttonAdd = null;
			m_buttonDelete.Dispose ();
			m_buttonDelete = null;
			m_toolTip.Dispose ();
			m_toolTip = null;
		}
	}
}
