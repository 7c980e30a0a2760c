using System.Xml;

namespace ZenbeRix
{
	/// <summary>
	/// The base of the XDSFlexPropertyType* classes: the values that every property kind reads
	/// from its schema XML, and the layout its controls share in the panel.
	/// </summary>
	public class XDSFlexPropertyTypeBase
	{
		public string m_strPropertyClass;
		public string m_strName;
		public string m_strLabel;
		public string m_strDefault;
		public bool m_bRequired;
		public bool m_bMulti;
		public bool m_bMenu;

		// The label starts at m_iLabelX and ends 6 pixels before the control at m_iControlX;
		// the + and - buttons stand 6 pixels right of a 256-pixel control.
		public int m_iLabelX = 8;
		public int m_iControlX = 200;
		public int m_iShortMargin = 4;
		public int m_iLongMargin = 12;
		public int m_iMultiListBoxWidth = 256;
		public int m_iMultiListBoxHeight = 84;

		public bool BasePropertiesFromXML(XmlNode property_node)
		{
			m_strName = XDSFlexProperty.PropertyNameFromXML(property_node);
			if (m_strName == null || m_strName.Length == 0)
			{
				return false;
			}

			m_strLabel = XDSFlexProperty.PropertyLabelFromXML(property_node);
			if (m_strLabel == null || m_strLabel.Length == 0)
			{
				m_strLabel = m_strName;
			}
			m_strDefault = XDSFlexProperty.PropertyDefaultFromXML(property_node);
			m_bRequired = XDSFlexProperty.IsRequiredFromXML(property_node);

			return true;
		}
	}
}
