/*
 * Holds one property definition parsed from an XML property node, with a type tag that picks
 * exactly one typed handler object from a set of fields. Static helpers read parts of the node:
 * the dstype attribute of the type child, the multiValued and required flags under capabilities,
 * menu items, min/max, size, precision/scale, name, label and default. PropertyTypeFromXML
 * combines the dstype with the multi-valued and menu flags into one property kind. PropertyFromXML
 * then builds the matching handler and wraps it only if the handler's own FromXML succeeds. The
 * instance methods switch on the tag and forward name lookup, control creation and deletion, and
 * XML output to that single handler.
 */
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;

namespace ZenbeRix
{
	/// <summary>
	/// Summary description for XDSFlexProperty.
	/// </summary>
	public class XDSFlexProperty
	{
        /// <summary>
        /// Kinds of stored value, keyed by the dstype attribute strings that PropertyDsTypeFromXML
        /// compares against. dstype_none is what that method returns for a missing node, a missing
        /// attribute, an unrecognised string or any exception, and PropertyTypeFromXML maps it to
        /// PropertyTypeNone.
        /// </summary>
        public enum enum_property_dstype
		{
			dstype_none	= 0,			// unknown property data source type
			dstype_boolean = 1,			// data source value is boolean type
			dstype_date	= 2,			// data source value is date type
			dstype_datetime	= 3,		// data source value is datetime type
			dstype_integer = 4,			// data source value is integer type
			dstype_float = 5,			// data source value is float type
			dstype_long	= 6,			// data source value is long type
			dstype_bigDecimal = 7,		// data source value is bigDecimal type
			dstype_string = 8,			// data source value is string type
			dstype_text	= 9				// data source value is text type
		};

		/// <summary>
		/// Every concrete property kind the class can hold, one per handler field below. Most data
		/// types come in four variants (plain, Multi, Menu, MultiMenu) chosen from the multiValued
		/// and menuItems flags. Boolean has only plain and Menu forms, and Text has a single form.
		/// Every instance switch matches on these names, and no switch has a case for
		/// PropertyTypeNone.
		/// </summary>
		public enum enum_property_type
		{
			/// <summary>
			/// PropertyFromXML returns null for this kind, GetPropertyName returns an empty string,
			/// XMLFromControls returns false, and CreateControls and DeleteControls do nothing.
			/// </summary>
			PropertyTypeNone	= 0,		// error, unknown property type

			/// <summary>
			/// Boolean has no Multi variants: PropertyTypeFromXML ignores the multiValued flag for
			/// boolean data and chooses between these two values using only the menu flag.
			/// </summary>
			PropertyTypeBoolean = 1,
			PropertyTypeMenuBoolean = 2,
 
			PropertyTypeDate = 3,
			PropertyTypeDateMulti = 4,
			PropertyTypeDateMenu = 5,
			PropertyTypeDateMultiMenu = 6,
			
			PropertyTypeDateTime = 7,
			PropertyTypeDateTimeMulti = 8,
			PropertyTypeDateTimeMenu = 9,
			PropertyTypeDateTimeMultiMenu = 10,

			PropertyTypeInteger = 11,
			PropertyTypeIntegerMulti = 12,
			PropertyTypeIntegerMenu = 13,
			PropertyTypeIntegerMultiMenu = 14,

			PropertyTypeFloat = 15,
			PropertyTypeFloatMulti = 16,
			PropertyTypeFloatMenu = 17,
			PropertyTypeFloatMultiMenu = 18,

			PropertyTypeLong = 19,
			PropertyTypeLongMulti = 20,
			PropertyTypeLongMenu = 21,
			PropertyTypeLongMultiMenu = 22,

			PropertyTypeBigDecimal = 23,
			PropertyTypeBigDecimalMulti = 24,
			PropertyTypeBigDecimalMenu = 25,
			PropertyTypeBigDecimalMultiMenu = 26,

			/// <summary>
			/// Unlike the other families, StringMenu is numbered before StringMulti. Every switch
			/// in this class matches by name, so this ordering has no effect on the behaviour shown
			/// here.
			/// </summary>
			PropertyTypeString = 27,
			PropertyTypeStringMenu = 28,
			PropertyTypeStringMulti = 29,
			PropertyTypeStringMultiMenu = 30,

			/// <summary>
			/// Text is the only kind with no Menu or Multi variants, because PropertyTypeFromXML
			/// ignores both flags for dstype text.
			/// </summary>
			PropertyTypeText = 31
		};

		/// <summary>
		/// Tag that selects which handler field is live. Every instance method reads only the field
		/// that matches this value, so the tag and the populated field have to agree.
		/// </summary>
		public enum_property_type m_property_type;

		/// <summary>
		/// Handler fields, one per non-none property kind. The constructor leaves at most one of
		/// them non-null, namely the one that matches m_property_type. The remaining fields stay
		/// null and are never read while the tag points elsewhere.
		/// </summary>
		public XDSFlexPropertyTypeBoolean m_PropertyTypeBoolean;
		public XDSFlexPropertyTypeMenuBoolean m_PropertyTypeMenuBoolean;

		public XDSFlexPropertyTypeDate m_PropertyTypeDate;
		public XDSFlexPropertyTypeDateTime m_PropertyTypeDateTime;
		public XDSFlexPropertyTypeInteger m_PropertyTypeInteger;
		public XDSFlexPropertyTypeFloat m_PropertyTypeFloat;
		public XDSFlexPropertyTypeLong m_PropertyTypeLong; 
		public XDSFlexPropertyTypeBigDecimal m_PropertyTypeBigDecimal;

		public XDSFlexPropertyTypeString m_PropertyTypeString;
		public XDSFlexPropertyTypeStringMenu m_PropertyTypeStringMenu;
		public XDSFlexPropertyTypeStringMulti m_PropertyTypeStringMulti;
		public XDSFlexPropertyTypeStringMultiMenu m_PropertyTypeStringMultiMenu;
		public XDSFlexPropertyTypeText m_PropertyTypeText;

		public XDSFlexPropertyTypeDateMulti m_PropertyTypeDateMulti;
		public XDSFlexPropertyTypeDateTimeMulti m_PropertyTypeDateTimeMulti;
		public XDSFlexPropertyTypeIntegerMulti m_PropertyTypeIntegerMulti;
		public XDSFlexPropertyTypeFloatMulti m_PropertyTypeFloatMulti;
		public XDSFlexPropertyTypeLongMulti m_PropertyTypeLongMulti;
		public XDSFlexPropertyTypeBigDecimalMulti m_PropertyTypeBigDecimalMulti;

		public XDSFlexPropertyTypeIntegerMenu m_PropertyTypeIntegerMenu;
		public XDSFlexPropertyTypeIntegerMultiMenu m_PropertyTypeIntegerMultiMenu;
		
		public XDSFlexPropertyTypeDateMenu m_PropertyTypeDateMenu;
		public XDSFlexPropertyTypeDateMultiMenu m_PropertyTypeDateMultiMenu;

		public XDSFlexPropertyTypeDateTimeMenu m_PropertyTypeDateTimeMenu;
		public XDSFlexPropertyTypeDateTimeMultiMenu m_PropertyTypeDateTimeMultiMenu;
			
		public XDSFlexPropertyTypeFloatMenu m_PropertyTypeFloatMenu;
		public XDSFlexPropertyTypeFloatMultiMenu m_PropertyTypeFloatMultiMenu;

		public XDSFlexPropertyTypeLongMenu m_PropertyTypeLongMenu;
		public XDSFlexPropertyTypeLongMultiMenu m_PropertyTypeLongMultiMenu;

		public XDSFlexPropertyTypeBigDecimalMenu m_PropertyTypeBigDecimalMenu;
		public XDSFlexPropertyTypeBigDecimalMultiMenu m_PropertyTypeBigDecimalMultiMenu;

		/// <summary>
		/// Resets the instance to an empty property by setting the tag to PropertyTypeNone and
		/// nulling every handler field. Afterwards the instance-method switches match no case, so
		/// GetPropertyName yields an empty string and XMLFromControls yields false.
		/// </summary>
		public void ClearAll()
		{
			m_property_type = enum_property_type.PropertyTypeNone;

			m_PropertyTypeBoolean = null;
			m_PropertyTypeMenuBoolean = null;
			 
			m_PropertyTypeDate = null;
			m_PropertyTypeDateTime = null;
			m_PropertyTypeInteger = null;
			m_PropertyTypeFloat = null;
			m_PropertyTypeLong = null; 
			m_PropertyTypeBigDecimal = null;
		
			m_PropertyTypeString = null;
			m_PropertyTypeStringMenu = null;
			m_PropertyTypeStringMulti = null;
			m_PropertyTypeStringMultiMenu = null;
			m_PropertyTypeText = null;

			m_PropertyTypeDateMulti = null;
			m_PropertyTypeDateTimeMulti = null;
			m_PropertyTypeIntegerMulti = null;
			m_PropertyTypeFloatMulti = null;
			m_PropertyTypeLongMulti = null;
			m_PropertyTypeBigDecimalMulti = null;

			m_PropertyTypeIntegerMenu = null;
			m_PropertyTypeIntegerMultiMenu = null;
		
			m_PropertyTypeDateMenu = null;
			m_PropertyTypeDateMultiMenu = null;

			m_PropertyTypeDateTimeMenu = null;
			m_PropertyTypeDateTimeMultiMenu = null;
			
			m_PropertyTypeFloatMenu = null;
			m_PropertyTypeFloatMultiMenu = null;

			m_PropertyTypeLongMenu = null;
			m_PropertyTypeLongMultiMenu = null;

			m_PropertyTypeBigDecimalMenu = null;
			m_PropertyTypeBigDecimalMultiMenu = null;
		}

		/// <summary>
		/// Wraps an already parsed handler. value must be an instance of the handler class that
		/// matches propertyType, because the as cast yields null on a mismatch or a null value. The
		/// tag is still set in that case, and the forwarding methods below dereference the field
		/// without a check, so GetPropertyName then returns an empty string while the other methods
		/// would throw NullReferenceException. PropertyFromXML always passes a matching pair.
		/// </summary>
		public XDSFlexProperty(enum_property_type propertyType, object value)
		{
			// Clearing first guarantees that the single assignment in the switch below is the only
			// handler field that can end up non-null.
			ClearAll();
					
			m_property_type = propertyType;
			// A propertyType of PropertyTypeNone, or any integer outside the enum, matches no
			// case, which leaves all handler fields null.
			switch(m_property_type)
			{
				// Each case converts value with as rather than a cast, so a wrong handler type
				// stores null instead of throwing here. For example, passing an
				// XDSFlexPropertyTypeString with PropertyTypeInteger leaves m_PropertyTypeInteger
				// null.
				case enum_property_type.PropertyTypeBoolean:
					m_PropertyTypeBoolean = value as XDSFlexPropertyTypeBoolean;
					break;
				case enum_property_type.PropertyTypeMenuBoolean:
					m_PropertyTypeMenuBoolean = value as XDSFlexPropertyTypeMenuBoolean;
					break;
					
				case enum_property_type.PropertyTypeDate:
					m_PropertyTypeDate = value as XDSFlexPropertyTypeDate;
					break;
				case enum_property_type.PropertyTypeDateTime:
					m_PropertyTypeDateTime = value as XDSFlexPropertyTypeDateTime;
					break;
				case enum_property_type.PropertyTypeInteger:
					m_PropertyTypeInteger = value as XDSFlexPropertyTypeInteger;
					break;
				case enum_property_type.PropertyTypeFloat:
					m_PropertyTypeFloat = value as XDSFlexPropertyTypeFloat;
					break;
				case enum_property_type.PropertyTypeLong:
					m_PropertyTypeLong = value as XDSFlexPropertyTypeLong;
					break;
				case enum_property_type.PropertyTypeBigDecimal:
					m_PropertyTypeBigDecimal = value as XDSFlexPropertyTypeBigDecimal;
					break;

				// The String family keeps its cases in a different order from the enum values. The
				// switch matches by name, so the order here does not change which field is
				// assigned.
				case enum_property_type.PropertyTypeString:
					m_PropertyTypeString = value as XDSFlexPropertyTypeString;
					break;
				case enum_property_type.PropertyTypeStringMenu:
					m_PropertyTypeStringMenu = value as XDSFlexPropertyTypeStringMenu;
					break;
				case enum_property_type.PropertyTypeStringMulti:
					m_PropertyTypeStringMulti = value as XDSFlexPropertyTypeStringMulti;
					break;
				case enum_property_type.PropertyTypeStringMultiMenu:
					m_PropertyTypeStringMultiMenu = value as XDSFlexPropertyTypeStringMultiMenu;
					break;
				case enum_property_type.PropertyTypeText:
					m_PropertyTypeText = value as XDSFlexPropertyTypeText;
					break;

				case enum_property_type.PropertyTypeDateMulti:
					m_PropertyTypeDateMulti = value as XDSFlexPropertyTypeDateMulti;
					break;
				case enum_property_type.PropertyTypeDateTimeMulti:
					m_PropertyTypeDateTimeMulti = value as XDSFlexPropertyTypeDateTimeMulti;
					break;
				case enum_property_type.PropertyTypeIntegerMulti:
					m_PropertyTypeIntegerMulti = value as XDSFlexPropertyTypeIntegerMulti;
					break;
				case enum_property_type.PropertyTypeFloatMulti:
					m_PropertyTypeFloatMulti = value as XDSFlexPropertyTypeFloatMulti;
					break;
				case enum_property_type.PropertyTypeLongMulti:
					m_PropertyTypeLongMulti = value as XDSFlexPropertyTypeLongMulti;
					break;
				case enum_property_type.PropertyTypeBigDecimalMulti:
					m_PropertyTypeBigDecimalMulti = value as XDSFlexPropertyTypeBigDecimalMulti;
					break;

				case enum_property_type.PropertyTypeIntegerMenu:
					m_PropertyTypeIntegerMenu = value as XDSFlexPropertyTypeIntegerMenu;
					break;
				case enum_property_type.PropertyTypeIntegerMultiMenu:
					m_PropertyTypeIntegerMultiMenu = value as XDSFlexPropertyTypeIntegerMultiMenu;
					break;
			
				case enum_property_type.PropertyTypeDateMenu:
					m_PropertyTypeDateMenu = value as XDSFlexPropertyTypeDateMenu;
					break;
				case enum_property_type.PropertyTypeDateMultiMenu:
					m_PropertyTypeDateMultiMenu = value as XDSFlexPropertyTypeDateMultiMenu;
					break;

				case enum_property_type.PropertyTypeDateTimeMenu:
					m_PropertyTypeDateTimeMenu = value as XDSFlexPropertyTypeDateTimeMenu;
					break;
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
					m_PropertyTypeDateTimeMultiMenu = value as XDSFlexPropertyTypeDateTimeMultiMenu;
					break;
			
				case enum_property_type.PropertyTypeFloatMenu:
					m_PropertyTypeFloatMenu = value as XDSFlexPropertyTypeFloatMenu;
					break;
				case enum_property_type.PropertyTypeFloatMultiMenu:
					m_PropertyTypeFloatMultiMenu = value as XDSFlexPropertyTypeFloatMultiMenu;
					break;

				case enum_property_type.PropertyTypeLongMenu:
					m_PropertyTypeLongMenu = value as XDSFlexPropertyTypeLongMenu;
					break;
				case enum_property_type.PropertyTypeLongMultiMenu:
					m_PropertyTypeLongMultiMenu = value as XDSFlexPropertyTypeLongMultiMenu;
					break;

				case enum_property_type.PropertyTypeBigDecimalMenu:
					m_PropertyTypeBigDecimalMenu = value as XDSFlexPropertyTypeBigDecimalMenu;
					break;
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
					m_PropertyTypeBigDecimalMultiMenu = value as XDSFlexPropertyTypeBigDecimalMultiMenu;
					break;
			}
		}

		/// <summary>
		/// Returns m_strName from the handler that matches the tag. This is the only forwarding
		/// method that null-checks the handler, so it never throws when the tag and field disagree.
		/// For example, tag PropertyTypeDate with m_PropertyTypeDate null returns an empty string.
		/// </summary>
		public string GetPropertyName()
		{
			// Starting from an empty string means that the None tag, an unknown tag or a null
			// handler all return an empty string rather than null.
			string strName = "";
			switch(m_property_type)
			{
				case enum_property_type.PropertyTypeBoolean:
					// Null check so an instance whose constructor received a mismatched value
					// still answers with an empty name instead of throwing.
					if (m_PropertyTypeBoolean != null)
						strName = m_PropertyTypeBoolean.m_strName;
					break;
				case enum_property_type.PropertyTypeMenuBoolean:
					if (m_PropertyTypeMenuBoolean != null)
						strName = m_PropertyTypeMenuBoolean.m_strName;
					break;

				case enum_property_type.PropertyTypeDate:
					if (m_PropertyTypeDate != null)
						strName = m_PropertyTypeDate.m_strName;
					break;
				case enum_property_type.PropertyTypeDateTime:
					if (m_PropertyTypeDateTime != null)
						strName = m_PropertyTypeDateTime.m_strName;
					break;
				case enum_property_type.PropertyTypeInteger:
					if (m_PropertyTypeInteger != null)
						strName = m_PropertyTypeInteger.m_strName;
					break;
				case enum_property_type.PropertyTypeFloat:
					if (m_PropertyTypeFloat != null)
						strName = m_PropertyTypeFloat.m_strName;
					break;
				case enum_property_type.PropertyTypeLong:
					if (m_PropertyTypeLong != null)
						strName = m_PropertyTypeLong.m_strName;
					break;
				case enum_property_type.PropertyTypeBigDecimal:
					if (m_PropertyTypeBigDecimal != null)
						strName = m_PropertyTypeBigDecimal.m_strName;
					break;

				case enum_property_type.PropertyTypeString:
					if (m_PropertyTypeString != null)
						strName = m_PropertyTypeString.m_strName;
					break;
				case enum_property_type.PropertyTypeStringMenu:
					if (m_PropertyTypeStringMenu != null)
						strName = m_PropertyTypeStringMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeStringMulti:
					if (m_PropertyTypeStringMulti != null)
						strName = m_PropertyTypeStringMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeStringMultiMenu:
					if (m_PropertyTypeStringMultiMenu != null)
						strName = m_PropertyTypeStringMultiMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeText:
					if (m_PropertyTypeText != null)
						strName = m_PropertyTypeText.m_strName;
					break;

				case enum_property_type.PropertyTypeDateMulti:
					if (m_PropertyTypeDateMulti != null)
						strName = m_PropertyTypeDateMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeDateTimeMulti:
					if (m_PropertyTypeDateTimeMulti != null)
						strName = m_PropertyTypeDateTimeMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeIntegerMulti:
					if (m_PropertyTypeIntegerMulti != null)
						strName = m_PropertyTypeIntegerMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeFloatMulti:
					if (m_PropertyTypeFloatMulti != null)
						strName = m_PropertyTypeFloatMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeLongMulti:
					if (m_PropertyTypeLongMulti != null)
						strName = m_PropertyTypeLongMulti.m_strName;
					break;
				case enum_property_type.PropertyTypeBigDecimalMulti:
					if (m_PropertyTypeBigDecimalMulti != null)
						strName = m_PropertyTypeBigDecimalMulti.m_strName;
					break;

				case enum_property_type.PropertyTypeIntegerMenu:
					if (m_PropertyTypeIntegerMenu != null)
						strName = m_PropertyTypeIntegerMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeIntegerMultiMenu:
					if (m_PropertyTypeIntegerMultiMenu != null)
						strName = m_PropertyTypeIntegerMultiMenu.m_strName;
					break;

				case enum_property_type.PropertyTypeDateMenu:
					if (m_PropertyTypeDateMenu != null)
						strName = m_PropertyTypeDateMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeDateMultiMenu:
					if (m_PropertyTypeDateMultiMenu != null)
						strName = m_PropertyTypeDateMultiMenu.m_strName;
					break;

				case enum_property_type.PropertyTypeDateTimeMenu:
					if (m_PropertyTypeDateTimeMenu != null)
						strName = m_PropertyTypeDateTimeMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
					if (m_PropertyTypeDateTimeMultiMenu != null)
						strName = m_PropertyTypeDateTimeMultiMenu.m_strName;
					break;

				case enum_property_type.PropertyTypeFloatMenu:
					if (m_PropertyTypeFloatMenu != null)
						strName = m_PropertyTypeFloatMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeFloatMultiMenu:
					if (m_PropertyTypeFloatMultiMenu != null)
						strName = m_PropertyTypeFloatMultiMenu.m_strName;
					break;

				case enum_property_type.PropertyTypeLongMenu:
					if (m_PropertyTypeLongMenu != null)
						strName = m_PropertyTypeLongMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeLongMultiMenu:
					if (m_PropertyTypeLongMultiMenu != null)
						strName = m_PropertyTypeLongMultiMenu.m_strName;
					break;

				case enum_property_type.PropertyTypeBigDecimalMenu:
					if (m_PropertyTypeBigDecimalMenu != null)
						strName = m_PropertyTypeBigDecimalMenu.m_strName;
					break;
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
					if (m_PropertyTypeBigDecimalMultiMenu != null)
						strName = m_PropertyTypeBigDecimalMultiMenu.m_strName;
					break;
			}
			
			// Whatever m_strName the handler holds is returned unchanged, so a handler with an
			// unset name passes that value through.
			return strName;
		}

		/// <summary>
		/// Forwards both strings by reference to the live handler's XMLFromControls, so any text
		/// the handler writes into strXML or strError reaches the caller, and returns the handler's
		/// success flag. The handler field for the current tag must be non-null, since there is no
		/// null check here.
		/// </summary>
		public bool XMLFromControls(ref string strXML, ref string strError)
		{
			// Stays false when the tag is PropertyTypeNone or outside the enum: no case runs, and
			// strXML and strError come back untouched.
			bool bRetVal = false;
			switch(m_property_type)
			{
				case enum_property_type.PropertyTypeBoolean:
					bRetVal = m_PropertyTypeBoolean.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeMenuBoolean:
					bRetVal = m_PropertyTypeMenuBoolean.XMLFromControls(ref strXML, ref strError);
					break;

				// The cases here are grouped by data type (plain, Multi, Menu, MultiMenu together)
				// rather than in the constructor's order. Only the case label decides which
				// handler is called.
				case enum_property_type.PropertyTypeDate:
					bRetVal = m_PropertyTypeDate.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateMulti:
					bRetVal = m_PropertyTypeDateMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateMenu:
					bRetVal = m_PropertyTypeDateMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateMultiMenu:
					bRetVal = m_PropertyTypeDateMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;

				case enum_property_type.PropertyTypeDateTime:
					bRetVal = m_PropertyTypeDateTime.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateTimeMulti:
					bRetVal = m_PropertyTypeDateTimeMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateTimeMenu:
					bRetVal = m_PropertyTypeDateTimeMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
					bRetVal = m_PropertyTypeDateTimeMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;

				case enum_property_type.PropertyTypeInteger:
					bRetVal = m_PropertyTypeInteger.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeIntegerMulti:
					bRetVal = m_PropertyTypeIntegerMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeIntegerMenu:
					bRetVal = m_PropertyTypeIntegerMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeIntegerMultiMenu:
					bRetVal = m_PropertyTypeIntegerMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;

				case enum_property_type.PropertyTypeFloat:
					bRetVal = m_PropertyTypeFloat.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeFloatMulti:
					bRetVal = m_PropertyTypeFloatMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeFloatMenu:
					bRetVal = m_PropertyTypeFloatMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeFloatMultiMenu:
					bRetVal = m_PropertyTypeFloatMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;

				case enum_property_type.PropertyTypeLong:
					bRetVal = m_PropertyTypeLong.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeLongMulti:
					bRetVal = m_PropertyTypeLongMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeLongMenu:
					bRetVal = m_PropertyTypeLongMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeLongMultiMenu:
					bRetVal = m_PropertyTypeLongMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;
				
				case enum_property_type.PropertyTypeBigDecimal:
					bRetVal = m_PropertyTypeBigDecimal.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeBigDecimalMulti:
					bRetVal = m_PropertyTypeBigDecimalMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeBigDecimalMenu:
					bRetVal = m_PropertyTypeBigDecimalMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
					bRetVal = m_PropertyTypeBigDecimalMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;

				// Each of the five String-family kinds, Text included, has its own handler type
				// and its own case, so adding a string variant means adding a case here and in
				// every other switch.
				case enum_property_type.PropertyTypeString:
					bRetVal = m_PropertyTypeString.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeStringMenu:
					bRetVal = m_PropertyTypeStringMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeStringMulti:
					bRetVal = m_PropertyTypeStringMulti.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeStringMultiMenu:
					bRetVal = m_PropertyTypeStringMultiMenu.XMLFromControls(ref strXML, ref strError);
					break;
				case enum_property_type.PropertyTypeText:
					bRetVal = m_PropertyTypeText.XMLFromControls(ref strXML, ref strError);
					break;

			}
			// The result is exactly what the handler returned, apart from the default false for an
			// unmatched tag.
			return bRetVal;
		}

		/// <summary>
		/// Asks the live handler to build its controls on the given panel. Both panel and iY are
		/// passed by reference, so any change the handler makes to either carries back to the
		/// caller. The handler field for the current tag must be non-null, and an unmatched tag
		/// does nothing.
		/// </summary>
		public void CreateControls(ref Panel panel, string strFilePath, ref int iY)
		{
			switch(m_property_type)
			{
				case enum_property_type.PropertyTypeBoolean:
					m_PropertyTypeBoolean.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeMenuBoolean:
					m_PropertyTypeMenuBoolean.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeDate:
					m_PropertyTypeDate.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeDateTime:
					m_PropertyTypeDateTime.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeInteger:
					m_PropertyTypeInteger.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeFloat:
					m_PropertyTypeFloat.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeLong:
					m_PropertyTypeLong.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeBigDecimal:
					m_PropertyTypeBigDecimal.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeString:
					// Only the plain String handler takes strFilePath. Every other handler is
					// called without it, so the path is ignored for every other kind, including
					// StringMenu, StringMulti, StringMultiMenu and Text.
					m_PropertyTypeString.CreateControls(ref panel, strFilePath, ref iY);
					break;
				case enum_property_type.PropertyTypeStringMenu:
					m_PropertyTypeStringMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeStringMulti:
					m_PropertyTypeStringMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeStringMultiMenu:
					m_PropertyTypeStringMultiMenu.CreateControls(ref panel, ref iY);
					break;
				// Text is handled by its own class and uses the two-argument form, unlike
				// PropertyTypeString above.
				case enum_property_type.PropertyTypeText:
					m_PropertyTypeText.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeDateMulti:
					m_PropertyTypeDateMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeDateTimeMulti:
					m_PropertyTypeDateTimeMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeIntegerMulti:
					m_PropertyTypeIntegerMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeFloatMulti:
					m_PropertyTypeFloatMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeLongMulti:
					m_PropertyTypeLongMulti.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeBigDecimalMulti:
					m_PropertyTypeBigDecimalMulti.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeIntegerMenu:
					m_PropertyTypeIntegerMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeIntegerMultiMenu:
					m_PropertyTypeIntegerMultiMenu.CreateControls(ref panel, ref iY);
					break;
			
				case enum_property_type.PropertyTypeDateMenu:
					m_PropertyTypeDateMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeDateMultiMenu:
					m_PropertyTypeDateMultiMenu.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeDateTimeMenu:
					m_PropertyTypeDateTimeMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
					m_PropertyTypeDateTimeMultiMenu.CreateControls(ref panel, ref iY);
					break;
			
				case enum_property_type.PropertyTypeFloatMenu:
					m_PropertyTypeFloatMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeFloatMultiMenu:
					m_PropertyTypeFloatMultiMenu.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeLongMenu:
					m_PropertyTypeLongMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeLongMultiMenu:
					m_PropertyTypeLongMultiMenu.CreateControls(ref panel, ref iY);
					break;

				case enum_property_type.PropertyTypeBigDecimalMenu:
					m_PropertyTypeBigDecimalMenu.CreateControls(ref panel, ref iY);
					break;
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
					m_PropertyTypeBigDecimalMultiMenu.CreateControls(ref panel, ref iY);
					break;
			}
		}

		/// <summary>
		/// Asks the live handler to remove its controls from the panel, using the same dispatch as
		/// CreateControls. It needs the same non-null handler field, and it does nothing for
		/// PropertyTypeNone.
		/// </summary>
		public void DeleteControls(ref Panel panel)
		{
			// No case covers PropertyTypeNone, so an instance that has been reset by ClearAll can
			// safely be passed here and nothing happens.
			switch(m_property_type)
			{
				case enum_property_type.PropertyTypeBoolean:
					m_PropertyTypeBoolean.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeMenuBoolean:
					m_PropertyTypeMenuBoolean.DeleteControls(ref panel);
					break;
				 
				case enum_property_type.PropertyTypeDate:
					m_PropertyTypeDate.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeDateTime:
					m_PropertyTypeDateTime.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeInteger:
					m_PropertyTypeInteger.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeFloat:
					m_PropertyTypeFloat.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeLong:
					m_PropertyTypeLong.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeBigDecimal:
					m_PropertyTypeBigDecimal.DeleteControls(ref panel);
					break;

				case enum_property_type.PropertyTypeString:
					m_PropertyTypeString.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeStringMenu:
					m_PropertyTypeStringMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeStringMulti:
					m_PropertyTypeStringMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeStringMultiMenu:
					m_PropertyTypeStringMultiMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeText:
					m_PropertyTypeText.DeleteControls(ref panel);
					break;

				case enum_property_type.PropertyTypeDateMulti:
					m_PropertyTypeDateMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeDateTimeMulti:
					m_PropertyTypeDateTimeMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeIntegerMulti:
					m_PropertyTypeIntegerMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeFloatMulti:
					m_PropertyTypeFloatMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeLongMulti:
					m_PropertyTypeLongMulti.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeBigDecimalMulti:
					m_PropertyTypeBigDecimalMulti.DeleteControls(ref panel);
					break;
				
				case enum_property_type.PropertyTypeIntegerMenu:
					m_PropertyTypeIntegerMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeIntegerMultiMenu:
					m_PropertyTypeIntegerMultiMenu.DeleteControls(ref panel);
					break;
				
				case enum_property_type.PropertyTypeDateMenu:
					m_PropertyTypeDateMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeDateMultiMenu:
					m_PropertyTypeDateMultiMenu.DeleteControls(ref panel);
					break;

				case enum_property_type.PropertyTypeDateTimeMenu:
					m_PropertyTypeDateTimeMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
					m_PropertyTypeDateTimeMultiMenu.DeleteControls(ref panel);
					break;
			
				case enum_property_type.PropertyTypeFloatMenu:
					m_PropertyTypeFloatMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeFloatMultiMenu:
					m_PropertyTypeFloatMultiMenu.DeleteControls(ref panel);
					break;

				case enum_property_type.PropertyTypeLongMenu:
					m_PropertyTypeLongMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeLongMultiMenu:
					m_PropertyTypeLongMultiMenu.DeleteControls(ref panel);
					break;

				case enum_property_type.PropertyTypeBigDecimalMenu:
					m_PropertyTypeBigDecimalMenu.DeleteControls(ref panel);
					break;
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
					m_PropertyTypeBigDecimalMultiMenu.DeleteControls(ref panel);
					break;
			}
		}

		/// <summary>
		/// Maps the dstype attribute on the node's type child element to enum_property_dstype. It
		/// returns dstype_none when the type child or the attribute is missing, when the text is
		/// not one of the nine recognised strings, or when any exception occurs, such as a null
		/// property_node.
		/// </summary>
		public static enum_property_dstype PropertyDsTypeFromXML(XmlNode property_node)
		{
			enum_property_dstype retVal = enum_property_dstype.dstype_none;
			try
			{
				// The path ./type selects the first direct child element named type. A type
				// element nested deeper is not found, and the result is then dstype_none.
				XmlNode node_type = property_node.SelectSingleNode("./type");
				if (node_type != null)
				{
					// XmlNode.Attributes is null for nodes other than elements, so this check
					// avoids indexing a null collection.
					if (node_type.Attributes != null)
					{
						XmlAttribute attrDsType = node_type.Attributes["dstype"];
						if (attrDsType != null)
						{
							// Each comparison uses C# string equality, which is ordinal and
							// case-sensitive. For example, dstype="integer" gives dstype_integer,
							// but "Integer" or " integer" falls through every branch and stays
							// dstype_none.
							if (attrDsType.InnerText == "boolean")
							{
								retVal = enum_property_dstype.dstype_boolean;
							}
							else
							{
								if (attrDsType.InnerText == "date")
								{
									retVal = enum_property_dstype.dstype_date;
								}
								else
								{
									if (attrDsType.InnerText == "datetime")
									{
										retVal = enum_property_dstype.dstype_datetime;
									}
									else
									{
										if (attrDsType.InnerText == "integer")
										{
											retVal = enum_property_dstype.dstype_integer;
										}
										else
										{
											if (attrDsType.InnerText == "float")
											{
												retVal = enum_property_dstype.dstype_float;
											}
											else
											{
												if (attrDsType.InnerText == "long")
												{
													retVal = enum_property_dstype.dstype_long;
												}
												else
												{
													// The spelling has to match exactly, with a capital
													// D: "bigDecimal" matches, while "bigdecimal" does
													// not.
													if (attrDsType.InnerText == "bigDecimal")
													{
														retVal = enum_property_dstype.dstype_bigDecimal;
													}
													else
													{
														if (attrDsType.InnerText == "string")
														{
															retVal = enum_property_dstype.dstype_string;
														}
														else
														{
															// This is the last test in the chain. Any attribute
															// value that is not matched up to this point leaves
															// retVal at dstype_none.
															if (attrDsType.InnerText == "text")
															{
																retVal = enum_property_dstype.dstype_text;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch(System.Exception)
			{
			}
			// Because exceptions are swallowed, callers cannot tell a parse error from a missing
			// or unknown dstype: both return dstype_none.
			return retVal;
		}

		/// <summary>
		/// Returns true only when a capabilities/multiValued child exists and its text is exactly
		/// "true". A missing element, "True", "1", surrounding whitespace or an exception all give
		/// false.
		/// </summary>
		public static bool IsMultiValuedFromXML(XmlNode property_node)
		{
			bool bRetVal = false;
			try
			{
				// The path is relative to property_node, so only a capabilities element that is a
				// direct child counts.
				XmlNode node_multiValued = property_node.SelectSingleNode("./capabilities/multiValued");
				if (node_multiValued != null)
				{
					// Exact, case-sensitive comparison of InnerText, which concatenates all
					// descendant text of the element.
					if (node_multiValued.InnerText == "true")
					{
						bRetVal = true;
					}
				}
			}
			catch(System.Exception)
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Same rule as IsMultiValuedFromXML, applied to capabilities/required: the text has to be
		/// exactly "true", and anything else, including an exception, gives false.
		/// </summary>
		public static bool IsRequiredFromXML(XmlNode property_node)
		{
			bool bRetVal = false;
			try
			{
				XmlNode node_required = property_node.SelectSingleNode("./capabilities/required");
				if (node_required != null)
				{
					if (node_required.InnerText == "true")
					{
						bRetVal = true;
					}
				}
			}
			catch(System.Exception)
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns true when a type/menuItems element is present, whatever it contains. An empty
		/// menuItems element still makes the property a Menu kind, and MenuLabelsStringsFromXML
		/// then returns an empty dictionary for it.
		/// </summary>
		public static bool IsMenuFromXML(XmlNode property_node)
		{
			bool bRetVal = false;
			try
			{
				XmlNode node_menuItems = property_node.SelectSingleNode("./type/menuItems");
				if (node_menuItems != null)
				{
					bRetVal = true;
				}
			}
			catch(System.Exception)
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns the text of the name attribute on property_node itself, not on a child element.
		/// It returns null when the attribute is absent, when the node is not an element and has no
		/// attribute collection, or on any exception.
		/// </summary>
		public static string PropertyNameFromXML(XmlNode property_node)
		{
			string strPropertyName = null;
			try
			{
				if (property_node.Attributes != null)
				{
					XmlAttribute attrName = property_node.Attributes["name"];
					if (attrName != null)
					{
						if (attrName.InnerText != null)
						{
							strPropertyName = attrName.InnerText;
						}
					}
				}
			}
			catch(System.Exception)
			{
			}
			return strPropertyName;
		}

		/// <summary>
		/// Returns the InnerText of the direct label child. The result is null when there is no
		/// label element or on an exception, and an empty string when the label element is present
		/// but empty, so callers can tell the two cases apart.
		/// </summary>
		public static string PropertyLabelFromXML(XmlNode property_node)
		{
			string strPropertyName = null;
			try
			{
				XmlNode node_label = property_node.SelectSingleNode("./label");
				if (node_label != null)
				{
					strPropertyName = node_label.InnerText;
				}
			}
			catch(System.Exception)
			{
			}
			return strPropertyName;
		}

		/// <summary>
		/// Same null-versus-empty rule as the label: the result is null when there is no default
		/// child and an empty string when default is present with no text. The text is returned
		/// unparsed, whatever the property's data type.
		/// </summary>
		public static string PropertyDefaultFromXML(XmlNode property_node)
		{
			string strPropertyDefault = null;
			try
			{
				XmlNode node_default = property_node.SelectSingleNode("./default");
				if (node_default != null)
				{
					strPropertyDefault = node_default.InnerText;
				}
			}
			catch(System.Exception)
			{
			}
			return strPropertyDefault;
		}
		
		/// <summary>
		/// Builds a dictionary from each menu item's label text to its value text, read from
		/// type/menuItems/item. The result is never null: with no items, or when an exception
		/// occurs before the first item, it is empty.
		/// </summary>
		public static Dictionary<string, string> MenuLabelsStringsFromXML(XmlNode property_node)
		{
			Dictionary<string, string> MenuLabelsValuesDictionary = new Dictionary<string, string>();
			try
			{
				// SelectNodes returns an empty list when nothing matches, so the loop simply does
				// not run for a property without menu items.
				XmlNodeList item_nodes = property_node.SelectNodes("./type/menuItems/item");
				foreach (XmlNode item_node in item_nodes) 
				{
					// An item without a value child is skipped entirely, even when it has a label.
					XmlNode value_node = item_node.SelectSingleNode("./value");
					if (value_node != null)
					{
						XmlNode label_node = item_node.SelectSingleNode("./label");
						// The ContainsKey check keeps Add from throwing on a repeated label, so
						// the first occurrence wins. For example, items (A,1), (B,2), (A,3)
						// produce {A:1, B:2}. Repeated values under different labels are all kept.
						if (label_node != null && !MenuLabelsValuesDictionary.ContainsKey(label_node.InnerText))
						{
							MenuLabelsValuesDictionary.Add(label_node.InnerText, value_node.InnerText);
						}
					}
				}
			}
			catch(System.Exception)
			{
			}
			
			// If an exception interrupts the loop, the entries added before it are still returned,
			// so a partial menu is possible.
			return MenuLabelsValuesDictionary;
		}

		/// <summary>
		/// Copies the text of type/minValue and type/maxValue into the reference parameters and
		/// returns true only when both elements exist. If either one is missing, both outputs keep
		/// the caller's original values and the result is false. The strings are not parsed or
		/// compared, so a minimum greater than the maximum is passed through unchanged.
		/// </summary>
		public static bool MinMaxStringsFromXML(XmlNode property_node, ref string strMin, ref string strMax)
		{
			bool bRetVal = false;
			try
			{
				XmlNode node_minValue = property_node.SelectSingleNode("./type/minValue");
				XmlNode node_maxValue = property_node.SelectSingleNode("./type/maxValue");
				if (node_minValue != null && node_maxValue != null)
				{
					strMin = node_minValue.InnerText;
					strMax = node_maxValue.InnerText;
					bRetVal = true;
				}
			}
			catch(System.Exception)
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Reads type/size as an int. The result is 0 when the element is missing, when its text
		/// does not parse, or on an exception. It is int.MaxValue when the element is present but
		/// empty. For example, "255" gives 255, "abc" gives 0, and "99999999999" overflows int, so
		/// TryParse fails and the result is 0.
		/// </summary>
		public static int SizeOfStringFromXML(XmlNode property_node)
		{
			int nSize = 0;
			try
			{
				XmlNode node_size = property_node.SelectSingleNode("./type/size");
				if (node_size != null)
				{
					// Splitting on length lets an empty size element mean something different from
					// a missing one: a missing element gives 0, an empty one gives int.MaxValue.
					if (node_size.InnerText.Length > 0)
					{
						// The return value of TryParse is ignored. On failure the out parameter is
						// set to 0, which becomes the result.
						int.TryParse(node_size.InnerText, out nSize);
					}
					else
					{
						// An empty size element produces the largest possible int rather than 0.
						nSize = int.MaxValue;
					}
				}
			}
			catch(System.Exception)
			{
			}
			return nSize;
		}

		/// <summary>
		/// Same pattern as MinMaxStringsFromXML for type/precision and type/scale: both elements
		/// have to exist for the method to return true and write either output. The values come
		/// back as raw text.
		/// </summary>
		public static bool PrecisionScaleStringsFromXML(XmlNode property_node, ref string strPrecision, ref string strScale)
		{
			bool bRetVal = false;
			try
			{
				XmlNode node_precision = property_node.SelectSingleNode("./type/precision");
				XmlNode node_scale = property_node.SelectSingleNode("./type/scale");
				if (node_precision != null && node_scale != null)
				{
					strPrecision = node_precision.InnerText;
					strScale = node_scale.InnerText;
					bRetVal = true;
				}
			}
			catch(System.Exception)
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Derives the property kind from three independent reads of the node: the dstype, the
		/// multiValued flag and the presence of menuItems. For example, dstype="float" with
		/// multiValued "true" and a menuItems element gives PropertyTypeFloatMultiMenu, while
		/// dstype="long" with multiValued "true" and no menuItems gives PropertyTypeLongMulti. An
		/// unknown dstype gives PropertyTypeNone.
		/// </summary>
		public static enum_property_type PropertyTypeFromXML(XmlNode property_node)
		{
			enum_property_type property_type = enum_property_type.PropertyTypeNone;

			// Each helper swallows its own exceptions, so a null property_node produces
			// dstype_none and two false flags here, and the method returns PropertyTypeNone
			// without throwing.
			enum_property_dstype dstype = PropertyDsTypeFromXML(property_node);
			bool bMultiValued = IsMultiValuedFromXML(property_node);
			bool bMenu = IsMenuFromXML(property_node);

			// dstype_none has no case, so property_type keeps its initial PropertyTypeNone value.
			switch(dstype)
			{
				// BOOLEAN
				case enum_property_dstype.dstype_boolean:
					// The multiValued flag is not consulted for booleans. A multi-valued boolean
					// with menu items still becomes PropertyTypeMenuBoolean.
					if (bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeBoolean;
					}
					else
					{
						property_type = enum_property_type.PropertyTypeMenuBoolean;
					}
					break;

				// DATE
				case enum_property_dstype.dstype_date:
					// The four tests together cover every combination of the two flags, so one of
					// them always matches and property_type never stays None for a recognised
					// non-boolean, non-text dstype. The same ladder is repeated for each data type
					// below.
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeDate;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeDateMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeDateMenu;
							}
							else
							{
								// When this point is reached, both flags are necessarily true, so
								// this last test always succeeds.
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeDateMultiMenu;
								}
							}
						}
					}
					break;

				// DATETIME
				case enum_property_dstype.dstype_datetime:
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeDateTime;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeDateTimeMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeDateTimeMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeDateTimeMultiMenu;
								}
							}
						}
					}
					break;

				// INTEGER
				case enum_property_dstype.dstype_integer:
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeInteger;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeIntegerMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeIntegerMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeIntegerMultiMenu;
								}
							}
						}
					}
					break;

				// FLOAT
				case enum_property_dstype.dstype_float:
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeFloat;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeFloatMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeFloatMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeFloatMultiMenu;
								}
							}
						}
					}
					break;

				// LONG
				case enum_property_dstype.dstype_long:
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeLong;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeLongMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeLongMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeLongMultiMenu;
								}
							}
						}
					}
					break;

				// BIG DECIMAL
				case enum_property_dstype.dstype_bigDecimal:
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeBigDecimal;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeBigDecimalMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeBigDecimalMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeBigDecimalMultiMenu;
								}
							}
						}
					}
					break;

				// STRING
				case enum_property_dstype.dstype_string:
					// For strings, the Multi-without-menu case maps to PropertyTypeStringMulti and
					// the menu-only case maps to PropertyTypeStringMenu, the same rule as the
					// other types despite the different enum numbering.
					if (bMultiValued == false && bMenu == false)
					{
						property_type = enum_property_type.PropertyTypeString;
					}
					else
					{
						if (bMultiValued == true && bMenu == false)
						{
							property_type = enum_property_type.PropertyTypeStringMulti;
						}
						else
						{
							if (bMultiValued == false && bMenu == true)
							{
								property_type = enum_property_type.PropertyTypeStringMenu;
							}
							else
							{
								if (bMultiValued == true && bMenu == true)
								{
									property_type = enum_property_type.PropertyTypeStringMultiMenu;
								}
							}
						}
					}
					break;

				// TEXT
				case enum_property_dstype.dstype_text:
					// Text ignores both flags. A text property that is multi-valued or has menu
					// items still gets the single PropertyTypeText kind.
					property_type = enum_property_type.PropertyTypeText;
					break;
			}
				
			return property_type;
		}

		/// <summary>
		/// Parses one property node into a wrapped handler. It determines the kind, constructs the
		/// matching handler with strPropertyClass, and lets that handler read the node. It returns
		/// null when the kind is PropertyTypeNone or when the handler's FromXML returns false, so
		/// callers have to check for null before using the result.
		/// </summary>
		public static XDSFlexProperty PropertyFromXML(string strPropertyClass, bool bUseTimeStamp, XmlNode property_node)
		{
			XDSFlexProperty property = null;

			// Every handler below is chosen from this value and passed to the constructor with the
			// same value, so the as cast in the constructor always finds a matching type on this
			// path.
			enum_property_type property_type = PropertyTypeFromXML(property_node);
			switch(property_type)
			{
				case enum_property_type.PropertyTypeBoolean:
				{
					// Each case follows the same steps: construct the handler with the property
					// class, let FromXML read the node, and wrap the handler only on success. A
					// handler that fails to parse is discarded and property stays null.
					XDSFlexPropertyTypeBoolean PropertyTypeBoolean = new XDSFlexPropertyTypeBoolean(strPropertyClass);
					if (PropertyTypeBoolean.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeBoolean);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeMenuBoolean:
				{
					XDSFlexPropertyTypeMenuBoolean PropertyTypeMenuBoolean = new XDSFlexPropertyTypeMenuBoolean(strPropertyClass);
					if (PropertyTypeMenuBoolean.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeMenuBoolean);
					}
					break;
				}

				case enum_property_type.PropertyTypeDate:
				{
					XDSFlexPropertyTypeDate PropertyTypeDate = new XDSFlexPropertyTypeDate(strPropertyClass);
					if (PropertyTypeDate.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDate);
					}
					break;
				}

				case enum_property_type.PropertyTypeDateMulti:
				{
					XDSFlexPropertyTypeDateMulti PropertyTypeDateMulti = new XDSFlexPropertyTypeDateMulti(strPropertyClass);
					if (PropertyTypeDateMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateMulti);
					}
					break;
				}

				case enum_property_type.PropertyTypeDateMenu:
				{
					XDSFlexPropertyTypeDateMenu PropertyTypeDateMenu = new XDSFlexPropertyTypeDateMenu(strPropertyClass);
					if (PropertyTypeDateMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeDateMultiMenu:
				{
					XDSFlexPropertyTypeDateMultiMenu PropertyTypeDateMultiMenu = new XDSFlexPropertyTypeDateMultiMenu(strPropertyClass);
					if (PropertyTypeDateMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateMultiMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeDateTime:
				{
					XDSFlexPropertyTypeDateTime PropertyTypeDateTime = new XDSFlexPropertyTypeDateTime(strPropertyClass);
					if (PropertyTypeDateTime.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateTime);
					}
					break;
				}

				case enum_property_type.PropertyTypeDateTimeMulti:
				{
					XDSFlexPropertyTypeDateTimeMulti PropertyTypeDateTimeMulti = new XDSFlexPropertyTypeDateTimeMulti(strPropertyClass);
					if (PropertyTypeDateTimeMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateTimeMulti);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeDateTimeMenu:
				{
					XDSFlexPropertyTypeDateTimeMenu PropertyTypeDateTimeMenu = new XDSFlexPropertyTypeDateTimeMenu(strPropertyClass);
					if (PropertyTypeDateTimeMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateTimeMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeDateTimeMultiMenu:
				{
					XDSFlexPropertyTypeDateTimeMultiMenu PropertyTypeDateTimeMultiMenu = new XDSFlexPropertyTypeDateTimeMultiMenu(strPropertyClass);
					if (PropertyTypeDateTimeMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeDateTimeMultiMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeInteger:
				{
					XDSFlexPropertyTypeInteger PropertyTypeInteger = new XDSFlexPropertyTypeInteger(strPropertyClass);
					if (PropertyTypeInteger.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeInteger);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeIntegerMulti:
				{
					XDSFlexPropertyTypeIntegerMulti PropertyTypeIntegerMulti = new XDSFlexPropertyTypeIntegerMulti(strPropertyClass);
					if (PropertyTypeIntegerMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeIntegerMulti);
					}
					break;
				}

				case enum_property_type.PropertyTypeIntegerMenu:
				{
					XDSFlexPropertyTypeIntegerMenu PropertyTypeIntegerMenu = new XDSFlexPropertyTypeIntegerMenu(strPropertyClass);
					if (PropertyTypeIntegerMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeIntegerMenu);
					}
					break;
				}

				case enum_property_type.PropertyTypeIntegerMultiMenu:
				{
					XDSFlexPropertyTypeIntegerMultiMenu PropertyTypeIntegerMultiMenu = new XDSFlexPropertyTypeIntegerMultiMenu(strPropertyClass);
					if (PropertyTypeIntegerMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeIntegerMultiMenu);
					}
					break;
				}

				case enum_property_type.PropertyTypeFloat:
				{
					XDSFlexPropertyTypeFloat PropertyTypeFloat = new XDSFlexPropertyTypeFloat(strPropertyClass);
					if (PropertyTypeFloat.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeFloat);
					}
					break;
				}

				case enum_property_type.PropertyTypeFloatMulti:
				{
					XDSFlexPropertyTypeFloatMulti PropertyTypeFloatMulti = new XDSFlexPropertyTypeFloatMulti(strPropertyClass);
					if (PropertyTypeFloatMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeFloatMulti);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeFloatMenu:
				{
					XDSFlexPropertyTypeFloatMenu PropertyTypeFloatMenu = new XDSFlexPropertyTypeFloatMenu(strPropertyClass);
					if (PropertyTypeFloatMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeFloatMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeFloatMultiMenu:
				{
					XDSFlexPropertyTypeFloatMultiMenu PropertyTypeFloatMultiMenu = new XDSFlexPropertyTypeFloatMultiMenu(strPropertyClass);
					if (PropertyTypeFloatMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeFloatMultiMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeLong:
				{
					XDSFlexPropertyTypeLong PropertyTypeLong = new XDSFlexPropertyTypeLong(strPropertyClass);
					if (PropertyTypeLong.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeLong);
					}
					break;
				}
				case enum_property_type.PropertyTypeLongMulti:
				{
					XDSFlexPropertyTypeLongMulti PropertyTypeLongMulti = new XDSFlexPropertyTypeLongMulti(strPropertyClass);
					if (PropertyTypeLongMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeLongMulti);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeLongMenu:
				{
					XDSFlexPropertyTypeLongMenu PropertyTypeLongMenu = new XDSFlexPropertyTypeLongMenu(strPropertyClass);
					if (PropertyTypeLongMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeLongMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeLongMultiMenu:
				{
					XDSFlexPropertyTypeLongMultiMenu PropertyTypeLongMultiMenu = new XDSFlexPropertyTypeLongMultiMenu(strPropertyClass);
					if (PropertyTypeLongMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeLongMultiMenu);
					}
					break;
				}

				case enum_property_type.PropertyTypeBigDecimal:
				{
					XDSFlexPropertyTypeBigDecimal PropertyTypeBigDecimal = new XDSFlexPropertyTypeBigDecimal(strPropertyClass);
					if (PropertyTypeBigDecimal.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeBigDecimal);
					}
					break;
				}

				case enum_property_type.PropertyTypeBigDecimalMulti:
				{
					XDSFlexPropertyTypeBigDecimalMulti PropertyTypeBigDecimalMulti = new XDSFlexPropertyTypeBigDecimalMulti(strPropertyClass);
					if (PropertyTypeBigDecimalMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeBigDecimalMulti);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeBigDecimalMenu:
				{
					XDSFlexPropertyTypeBigDecimalMenu PropertyTypeBigDecimalMenu = new XDSFlexPropertyTypeBigDecimalMenu(strPropertyClass);
					if (PropertyTypeBigDecimalMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeBigDecimalMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeBigDecimalMultiMenu:
				{
					XDSFlexPropertyTypeBigDecimalMultiMenu PropertyTypeBigDecimalMultiMenu = new XDSFlexPropertyTypeBigDecimalMultiMenu(strPropertyClass);
					if (PropertyTypeBigDecimalMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeBigDecimalMultiMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeString:
				{
					// Only the plain String handler receives bUseTimeStamp. For every other kind
					// the flag has no effect, including the StringMulti, StringMenu and
					// StringMultiMenu variants below.
					XDSFlexPropertyTypeString PropertyTypeString = new XDSFlexPropertyTypeString(strPropertyClass, bUseTimeStamp);
					if (PropertyTypeString.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeString);
					}
					break;
				}

				case enum_property_type.PropertyTypeStringMulti:
				{
					XDSFlexPropertyTypeStringMulti PropertyTypeStringMulti = new XDSFlexPropertyTypeStringMulti(strPropertyClass);
					if (PropertyTypeStringMulti.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeStringMulti);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeStringMenu:
				{
					XDSFlexPropertyTypeStringMenu PropertyTypeStringMenu = new XDSFlexPropertyTypeStringMenu(strPropertyClass);
					if (PropertyTypeStringMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeStringMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeStringMultiMenu:
				{
					XDSFlexPropertyTypeStringMultiMenu PropertyTypeStringMultiMenu = new XDSFlexPropertyTypeStringMultiMenu(strPropertyClass);
					if (PropertyTypeStringMultiMenu.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeStringMultiMenu);
					}
					break;
				}
				
				case enum_property_type.PropertyTypeText:
				{
					// Text gets its own handler class rather than sharing the String one, and it
					// is not given bUseTimeStamp.
					XDSFlexPropertyTypeText PropertyTypeText = new XDSFlexPropertyTypeText(strPropertyClass);
					if (PropertyTypeText.FromXML(property_node) == true)
					{
						property = new XDSFlexProperty(property_type, PropertyTypeText);
					}
					break;
				}
			}

			// property stays null unless some case both matched and had FromXML return true, which
			// includes the case where the dstype was missing or unrecognised.
			return property;
		}
	}
}
