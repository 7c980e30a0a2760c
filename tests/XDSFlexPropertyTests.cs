/*
 * Checks how XDSFlexProperty turns one schema property node into Windows Forms controls and then
 * back into XML. Each test builds property XML with PropertyXml, parses it with PropertyFromXML,
 * and lets CreateControls add controls to a Panel while advancing a y position. It then fills
 * those controls the way a user would and reads the result with XMLFromControls, which returns
 * false and fills strError when a value is missing or invalid. The Kinds table drives the first
 * two tests over data types, the multi-valued flag and menus: each row gives the entered text and
 * the XML expected back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZenbeRix;

public class XDSFlexPropertyTests
{
	// One schema property of each of the 31 kinds: its XML, the value entered and the XML expected back.
	static readonly string[][] Kinds =
	{
		//           name             dstype        multi  menu items                              entered        expected
		new[] { "bool",            "boolean",    "",     "",                                     "",            "true" },
		new[] { "boolMenu",        "boolean",    "",     "false=No;true=Yes",                    "",            "true" },
		new[] { "date",            "date",       "",     "",                                     "",            "2024-03-05" },
		new[] { "dateMulti",       "date",       "true", "",                                     "",            "2024-03-05" },
		new[] { "dateMenu",        "date",       "",     "2024-01-01=New year;2024-03-05=Fifth", "",            "2024-03-05" },
		new[] { "dateMultiMenu",   "date",       "true", "2024-01-01=New year;2024-03-05=Fifth", "",            "2024-03-05" },
		new[] { "dt",              "datetime",   "",     "",                                     "",            "2024-03-05T10:20:30" },
		new[] { "dtMulti",         "datetime",   "true", "",                                     "",            "2024-03-05T10:20:30" },
		new[] { "dtMenu",          "datetime",   "",     "2024-01-01T00:00:00=A;2024-03-05T10:20:30=B", "", "2024-03-05T10:20:30" },
		new[] { "dtMultiMenu",     "datetime",   "true", "2024-01-01T00:00:00=A;2024-03-05T10:20:30=B", "", "2024-03-05T10:20:30" },
		new[] { "int",             "integer",    "",     "",                                     "42",          "42" },
		new[] { "intMulti",        "integer",    "true", "",                                     "42",          "42" },
		new[] { "intMenu",         "integer",    "",     "1=One;7=Seven",                        "",            "7" },
		new[] { "intMultiMenu",    "integer",    "true", "1=One;7=Seven",                        "",            "7" },
		new[] { "float",           "float",      "",     "",                                     "1.5",         "1.50" },
		new[] { "floatMulti",      "float",      "true", "",                                     "1.5",         "1.50" },
		new[] { "floatMenu",       "float",      "",     "0.5=Half;1.5=One and a half",          "",            "1.5" },
		new[] { "floatMultiMenu",  "float",      "true", "0.5=Half;1.5=One and a half",          "",            "1.5" },
		new[] { "long",            "long",       "",     "",                                     "5000000000",  "5000000000" },
		new[] { "longMulti",       "long",       "true", "",                                     "5000000000",  "5000000000" },
		new[] { "longMenu",        "long",       "",     "1=Small;5000000000=Big",               "",            "5000000000" },
		new[] { "longMultiMenu",   "long",       "true", "1=Small;5000000000=Big",               "",            "5000000000" },
		new[] { "dec",             "bigDecimal", "",     "",                                     "12.34",       "12.34" },
		new[] { "decMulti",        "bigDecimal", "true", "",                                     "12.34",       "12.34" },
		new[] { "decMenu",         "bigDecimal", "",     "0.01=Cent;12.34=Price",                "",            "12.34" },
		new[] { "decMultiMenu",    "bigDecimal", "true", "0.01=Cent;12.34=Price",                "",            "12.34" },
		new[] { "str",             "string",     "",     "",                                     "abc",         "abc" },
		new[] { "strMenu",         "string",     "",     "r=Red;g=Green",                        "",            "g" },
		new[] { "strMulti",        "string",     "true", "",                                     "abc",         "abc" },
		new[] { "strMultiMenu",    "string",     "true", "r=Red;g=Green",                        "",            "g" },
		new[] { "text",            "text",       "",     "",                                     "a & b",       "a &amp; b" },
	};

	/// <summary>
	/// The property gets the label 'Label name', a type with size 64, precision 6 and scale 2, and
	/// a capabilities element. The menu string is read as value=label pairs split on ';', so
	/// 'r=Red;g=Green' yields two items with values r and g. The extra text goes inside the type
	/// element before the menu items, which is how minValue and maxValue bounds are added.
	/// </summary>
	static XmlNode PropertyXml(string name, string dstype, string multi, string menu, bool required, string extra = "")
	{
		string items = "";
		if (menu.Length > 0)
		{
			// Every pair needs an '=', or i[1] is out of range and throws.
			items = "<menuItems>" + string.Concat(menu.Split(';').Select(i => i.Split('='))
				.Select(i => "<item><value>" + i[0] + "</value><label>" + i[1] + "</label></item>")) + "</menuItems>";
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<property name=\"" + name + "\"><label>Label " + name + "</label>" +
			"<type dstype=\"" + dstype + "\"><size>64</size><precision>6</precision><scale>2</scale>" + extra + items + "</type>" +
			"<capabilities><multiValued>" + multi + "</multiValued><required>" + (required ? "true" : "false") + "</required></capabilities></property>");
		return doc.DocumentElement;
	}

	// Enters a value as a user would: into the control that the kind created, then + for a multi-valued one.
	static void Enter(Panel panel, string entered)
	{
		// Each control kind gets a fixed value: check boxes are ticked, date pickers get
		// 2024-03-05 10:20:30, numeric controls get the entered text parsed in invariant culture,
		// combo boxes pick their last item, and only enabled text boxes take the text. That fixed
		// date and the last menu item are why the Kinds rows expect 2024-03-05 and the second menu
		// value.
		foreach (Control c in panel.Controls)
		{
			if (c is CheckBox) ((CheckBox)c).Checked = true;
			else if (c is DateTimePicker) ((DateTimePicker)c).Value = new DateTime(2024, 3, 5, 10, 20, 30);
			else if (c is NumericUpDown) ((NumericUpDown)c).Value = decimal.Parse(entered, System.Globalization.CultureInfo.InvariantCulture);
			else if (c is ComboBox) ((ComboBox)c).SelectedIndex = ((ComboBox)c).Items.Count - 1;
			else if (c is TextBoxBase && c.Enabled) c.Text = entered;
		}
		// The + click comes after the value is set, because it takes the current value into a
		// multi-valued property's list; the loop does nothing where no + button exists.
		foreach (Button b in panel.Controls.OfType<RoundButton>().Where(b => b.Text == "+"))
		{
			b.PerformClick();
		}
	}

	// The panel that holds the property's controls.
	static Panel ControlsOf(XDSFlexProperty property)
	{
		Panel panel = new Panel();
		int iY = 0;
		// iY starts at 0 and the advanced position is thrown away.
		property.CreateControls(ref panel, "", ref iY);
		return panel;
	}

	// Creates the property's controls, enters a value in them and gives back the property's XML.
	static string XmlAfterEntering(XmlNode xml, string entered)
	{
		// test.Mixin is not the Displayable mixin, and false asks for no time stamp.
		XDSFlexProperty property = XDSFlexProperty.PropertyFromXML("test.Mixin", false, xml);
		Enter(ControlsOf(property), entered);
		string strXML = "", strError = "";
		// strError is used as the assertion message, so a failure shows the property's own reason.
		Assert.True(property.XMLFromControls(ref strXML, ref strError), strError);
		return strXML;
	}

	[Fact]
	public void EachKindGivesBackTheXmlOfWhatWasEntered()
	{
		foreach (string[] k in Kinds)
		{
			XDSFlexProperty property = XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml(k[0], k[1], k[2], k[3], false));
			Assert.True(property != null, k[0]);
			Assert.Equal(k[0], property.GetPropertyName());
			Panel panel = new Panel();
			int iY = 0;
			property.CreateControls(ref panel, "scan.pdf", ref iY);
			// CreateControls must move iY past what it placed; zero would mean nothing was laid
			// out.
			Assert.True(iY > 0, k[0]);
			Enter(panel, k[4]);
			string strXML = "", strError = "";
			Assert.True(property.XMLFromControls(ref strXML, ref strError), k[0] + ": " + strError);
			// Each value comes back as one element named after the property. For example, a typed
			// float of 1.5 is expected as 1.50, while the float menu gives its item value 1.5
			// unchanged, and text turns & into &amp;.
			Assert.Equal(string.Format("<{0}>{1}</{0}>", k[0], k[5]), strXML);
			// DeleteControls must remove every control the property added, so the panel ends up
			// empty.
			property.DeleteControls(ref panel);
			Assert.Empty(panel.Controls);
		}
	}

	[Fact]
	public void RequiredKindLeftEmptyGivesItsMessageAndOptionalGivesNothing()
	{
		foreach (string[] k in Kinds)
		{
			foreach (bool required in new[] { true, false })
			{
				XDSFlexProperty property = XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml(k[0], k[1], k[2], k[3], required));
				Panel panel = new Panel();
				int iY = 0;
				property.CreateControls(ref panel, "scan.pdf", ref iY);
				string strXML = "", strError = "";
				// Nothing is entered, so this reads the controls exactly as CreateControls left
				// them.
				bool bOK = property.XMLFromControls(ref strXML, ref strError);
				// boolMenu is not exempt; it falls under the required and optional branches like
				// every other kind.
				if (k[0] == "bool")
				{
					// A check box always holds a value.
					Assert.True(bOK);
					Assert.Equal("<bool>false</bool>", strXML);
				}
				else if (required)
				{
					Assert.False(bOK, k[0]);
					// The message names the property by its label in single quotes, not by its
					// name.
					Assert.Contains("'Label " + k[0] + "'", strError);
				}
				else
				{
					Assert.True(bOK, k[0]);
					// An empty optional property adds no element at all, not an empty one.
					Assert.Equal("", strXML);
				}
			}
		}
	}

	[Fact]
	public void MultiValuedKindsListEveryValueAndMinusRemovesTheSelectedOne()
	{
		XDSFlexProperty property = XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml("tags", "string", "true", "", false));
		Panel panel = new Panel();
		int iY = 0;
		property.CreateControls(ref panel, "scan.pdf", ref iY);
		// Single asserts that this kind has exactly one text box, and below, one list box and one
		// each of the + and - buttons.
		TextBox text = panel.Controls.OfType<TextBox>().Single();
		RoundButton plus = panel.Controls.OfType<RoundButton>().Single(b => b.Text == "+");
		foreach (string tag in new[] { "one", "two", "three" })
		{
			text.Text = tag;
			plus.PerformClick();
		}
		ListBox list = panel.Controls.OfType<ListBox>().Single();
		// Index 1 is 'two', the middle entry, so - removes it and the order one, three is kept.
		list.SelectedIndex = 1;
		panel.Controls.OfType<RoundButton>().Single(b => b.Text == "-").PerformClick();
		string strXML = "", strError = "";
		Assert.True(property.XMLFromControls(ref strXML, ref strError));
		// A multi-valued property repeats its element once per listed value, in list order.
		Assert.Equal("<tags>one</tags><tags>three</tags>", strXML);
	}

	[Fact]
	public void SchemaRulesLimitAndDefaultTheControls()
	{
		// min and max bound the numeric control; the default is shown at once
		XDSFlexProperty number = XDSFlexProperty.PropertyFromXML("test.Mixin", false,
			PropertyXml("n", "integer", "", "", false, "<minValue>1</minValue><maxValue>10</maxValue>"));
		// The default is set after parsing and before CreateControls; nothing is entered, yet the
		// XML below holds 7.
		number.m_PropertyTypeInteger.m_strDefault = "7";
		Panel panel = new Panel();
		int iY = 0;
		number.CreateControls(ref panel, "", ref iY);
		NumericUpDown upDown = panel.Controls.OfType<NumericUpDown>().Single();
		// minValue and maxValue from the extra XML become the control's Minimum and Maximum.
		Assert.Equal(1m, upDown.Minimum);
		Assert.Equal(10m, upDown.Maximum);
		string strXML = "", strError = "";
		Assert.True(number.XMLFromControls(ref strXML, ref strError));
		Assert.Equal("<n>7</n>", strXML);

		// a menu of a number kind whose values are not numbers, a boolean menu without both labels, and a property
		// with no name, are refused
		Assert.Null(XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml("m", "integer", "", "x=Ex", false)));
		Assert.Null(XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml("b", "boolean", "", "true=Yes", false)));
		Assert.Null(XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml("", "string", "", "", false)));
		// An unknown dstype gives PropertyTypeNone rather than an exception.
		Assert.Equal(XDSFlexProperty.enum_property_type.PropertyTypeNone,
			XDSFlexProperty.PropertyTypeFromXML(PropertyXml("u", "unknown", "", "", false)));
	}

	[Fact]
	public void NumberBoundsAreReadExactlyInAnyCultureAndAWidePrecisionStillBuildsItsControls()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// de-DE uses a comma as its decimal separator, so reading '0.1' and '2.5' by the current
		// culture would not give these bounds exactly.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			XDSFlexProperty menu = XDSFlexProperty.PropertyFromXML("test.Mixin", false,
				PropertyXml("f", "float", "true", "0.5=Half", false, "<minValue>0.1</minValue><maxValue>2.5</maxValue>"));
			// A multi-valued float with a menu keeps its bounds in m_PropertyTypeFloatMultiMenu.
			Assert.Equal(0.1, menu.m_PropertyTypeFloatMultiMenu.m_dblMin);
			Assert.Equal(2.5, menu.m_PropertyTypeFloatMultiMenu.m_dblMax);
		}
		finally
		{
			// Restoring the culture in finally keeps the German setting from leaking into later
			// tests on this thread.
			Thread.CurrentThread.CurrentCulture = culture;
		}

		// a bigDecimal precision of 32 digits goes beyond decimal's range
		foreach (string multi in new[] { "", "true" })
		{
			XmlNode xml = PropertyXml("dec", "bigDecimal", multi, "", false);
			// The precision is raised on the built node because PropertyXml always writes 6.
			xml.SelectSingleNode("type/precision").InnerText = "32";
			// Both the single-valued and the multi-valued controls must still be created and give
			// back the entered value unchanged.
			Assert.Equal("<dec>12.34</dec>", XmlAfterEntering(xml, "12.34"));
		}
	}

	[Fact]
	public void TypedMarkupIsEscapedAndADatePickedAtTheInitialValueIsKept()
	{
		foreach (string multi in new[] { "", "true" })
		{
			// & < and > are written as entities in both the single-valued and the multi-valued
			// string.
			Assert.Equal("<s>R&amp;D &lt;x&gt;</s>", XmlAfterEntering(PropertyXml("s", "string", multi, "", false), "R&D <x>"));
		}

		// Choosing the date the picker already holds changes no value: closing the calendar still sets it.
		foreach (string[] k in new[] { new[] { "date", "date", "yyyy-MM-dd" }, new[] { "dt", "datetime", "yyyy-MM-ddTHH:mm:ss" } })
		{
			XDSFlexProperty date = XDSFlexProperty.PropertyFromXML("test.Mixin", false, PropertyXml(k[0], k[1], "", "", true));
			DateTimePicker picker = ControlsOf(date).Controls.OfType<DateTimePicker>().Single();
			// OnCloseUp is protected, so reflection raises the close-up without changing Value.
			// The property is required, so XMLFromControls would fail if the close-up left the
			// value unset.
			typeof(DateTimePicker).GetMethod("OnCloseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(picker, new object[] { EventArgs.Empty });
			string strXML = "", strError = "";
			Assert.True(date.XMLFromControls(ref strXML, ref strError), strError);
			// The expected text is the picker's own current value in the kind's format: the date
			// alone, or the date and time to the second.
			Assert.Equal(string.Format("<{0}>{1}</{0}>", k[0], picker.Value.ToString(k[2])), strXML);
		}
	}

	[Fact]
	public void DisplayableTitleTakesTheFileNameAndTheTimeStamp()
	{
		XmlNode title = PropertyXml("title", "string", "", "", false);
		// The same node is parsed twice under the Displayable mixin, once without and once with
		// the time-stamp flag.
		XDSFlexProperty plain = XDSFlexProperty.PropertyFromXML("com.xerox.xcm.elf.Displayable", false, title);
		XDSFlexProperty stamped = XDSFlexProperty.PropertyFromXML("com.xerox.xcm.elf.Displayable", true, title);
		Panel panel = new Panel();
		int iY = 0;
		// Both calls share one panel, and iY carries on from the first call into the second.
		plain.CreateControls(ref panel, "/tmp/scan_1.pdf", ref iY);
		stamped.CreateControls(ref panel, "/tmp/scan_1.pdf", ref iY);
		string strXML = "", strError = "";
		Assert.True(plain.XMLFromControls(ref strXML, ref strError));
		// The title is the file name without its directory.
		Assert.Equal("<title>scan_1.pdf</title>", strXML);
		Assert.True(stamped.XMLFromControls(ref strXML, ref strError));
		// With the flag, a bracketed stamp of seven underscore-separated digit groups, 4, 2, 2, 2,
		// 2, 2 and 3 digits wide, goes between the base name and the extension.
		Assert.Matches(@"^<title>scan_1 \[\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d_\d{3}\]\.pdf</title>$", strXML);
	}
}
