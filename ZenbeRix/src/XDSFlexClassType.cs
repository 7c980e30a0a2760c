using System.Collections.Generic;

namespace ZenbeRix
{
	/// <summary>
	/// One class type of the server's schema: its name, the name to display, and the properties
	/// of each of its mixins, by mixin name.
	/// </summary>
	public class XDSFlexClassType
	{
		public string m_strName;
		public string m_strNameToDisplay;
		public Dictionary<string, List<XDSFlexProperty>> m_dictXDSFlexProperties;

		public XDSFlexClassType(string strName, string strNameToDisplay, Dictionary<string, List<XDSFlexProperty>> dictXDSFlexProperties)
		{
			m_strName = strName;
			m_strNameToDisplay = strNameToDisplay;
			m_dictXDSFlexProperties = dictXDSFlexProperties;
		}
	}
}
