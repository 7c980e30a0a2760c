/*
 * Uploads the files listed in a job file to an XDSFlex document server, as a console entry point
 * that returns 0 on success and 1 on any failure. Main reads the job file: its first line is a
 * registry key under HKEY_CURRENT_USER and the remaining lines are file paths. It loads and
 * decrypts the connection profile from that key into static fields, logs in, and downloads the
 * Document class schema into m_dictXDSFlexClassType. It then posts one create request per file,
 * built either from a metadata dialog or from a default title and summary. Results go to a
 * VizLogger log, and the finally block logs out, deletes the job's files only on success, and
 * opens the log viewer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Win32;

using System.Xml;
using System.Diagnostics;
using System.Threading;
using ZenbeRix;

namespace CALROFENFlexAgent
{
    /// <summary>
    /// Holds the connection profile and schema as static state. Main must fill the m_str fields
    /// before any helper that builds an XDSFlexHttpRequest from them runs.
    /// </summary>
    class XDS_LinkHelper
    {
        /// <summary>
        /// Created at the start of Main. The catch and finally blocks test it for null before using
        /// it, because an exception can occur before it is assigned.
        /// </summary>
        private static VizLogger myLogger;
        /// <summary>
        /// Used only through Decrypt, which Main calls after creating this object.
        /// </summary>
        private static CryptoProvider myCrypto;

        /// <summary>
        /// Connection and target values, each decrypted from the registry profile in Main. Every
        /// one must come out non-empty or Main stops with MissingFieldException. XDSFlexLogOut
        /// reads the first three to decide whether to send a logout.
        /// </summary>
        static string m_strAccount = "";
        static string m_strPassword = "";
        static string m_strServerURL = "";
        static string m_strTargetFolder = "";
        static string m_strTargetHandle = "";
        static string m_strUserHandle = "";
        /// <summary>
        /// Set from the XDSFlex_SetMetadata registry value. Non-zero makes Main ask for the class
        /// type and properties in a dialog for each file, instead of posting a default title and
        /// summary.
        /// </summary>
        static bool m_bSetMetaData = false;
        /// <summary>
        /// Set from XDSFlex_UseTimeStamp. Non-zero adds a timestamp to the default title and is
        /// passed on to every XDSFlexProperty.PropertyFromXML call.
        /// </summary>
        static bool m_bUseTimeStamp = false;
        /// <summary>
        /// Class types found in the downloaded schema, keyed by full schema name such as
        /// com.xerox.xcm.falcon.Document. Filled by XDSFlexGetDocumentTypes and public so code
        /// outside this class can read it. Dictionary.Add throws on a repeated key, so the fill can
        /// only run once per process.
        /// </summary>
        public static Dictionary<string, XDSFlexClassType> m_dictXDSFlexClassType = new Dictionary<string, XDSFlexClassType>();

        /// <summary>
        /// Returns empty input unchanged without calling the crypto provider, so a blank registry
        /// value reaches the caller's IsNullOrEmpty check as an empty string. Any other input
        /// yields whatever CryptoProvider.Decrypt returns.
        /// </summary>
        protected static string Decrypt(string strTheSecret)
        {
            string strDecrypted = "";

            if (strTheSecret.Length == 0)
            {
                return strDecrypted;
            }

            strDecrypted = myCrypto.Decrypt(strTheSecret);

            return strDecrypted;
        }

        /// <summary>
        /// Deletes every file listed in the job file, then the job file itself. Each listed delete
        /// is tried on its own and any failure is swallowed, so one locked or already removed file
        /// does not stop the rest. Main calls this from its finally block only when the return code
        /// is still 0.
        /// </summary>
        protected static void CleanUpTempFiles(string theJobFile)
        {
            string[] theFiles = File.ReadAllLines(theJobFile);

            for (int nFile = 1; nFile < theFiles.GetLength(0); nFile++) // Must start at 1 to skip first line - the profile registry key
            {
                try
                {
                    File.Delete(theFiles[nFile]);
                }
                catch (FileNotFoundException)
                {
                    // Source file has already been deleted by ONETOUCH IV.
                }
                catch (Exception)
                {
                    // Ignore the exception because someone else will be responsible for deleting the source scan_data_n.jpg file.
                }
            }

            // Deleted last. Unlike the listed files, a failure here is not caught in this method
            // and leaves through Main's finally block.
            File.Delete(theJobFile);
        }
        #region -:: DocuShare Flex Helper functions ::

        /// <summary>
        /// Reads a request body from a fixed local XML file and posts it through DeleteClassType,
        /// with login and basic authorization turned off. The response is not examined. Load throws
        /// if the file is absent or is not well-formed XML.
        /// </summary>
        static void XDSFlexDeleteDocumentClassType()
        {
            // Parsing with XmlDocument
            XmlDocument doc = new XmlDocument();
            doc.Load("D:\\DSFlex\\DS Flex Code Examples\\flex_code_examples\\falcon\\src\\falcon\\examples\\deleteClassProperty.xml");
            // InnerXml turns the loaded document back into the string sent as the request body.
            string strDeleteClassPropertyInXML = doc.InnerXml;

            XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);
            theHTTPRequest.m_bBasicAuthorization = false;
            theHTTPRequest.m_bLogIn = false;
            theHTTPRequest.m_strRequestType = "POST";

            theHTTPRequest.DeleteClassType(strDeleteClassPropertyInXML);
        }

        /// <summary>
        /// Same pattern as XDSFlexDeleteDocumentClassType, but the loaded schema file is posted
        /// through AddClassType.
        /// </summary>
        private static void XDSFlexAddDocumentClassType()
        {
            // Parsing with XmlDocument
            XmlDocument doc = new XmlDocument();
            doc.Load("D:\\DSFlex\\DS Flex Code Examples\\flex_code_examples\\falcon\\src\\falcon\\examples\\inbound_document_schema.xml");
            string strAddClassPropertyInXML = doc.InnerXml;

            XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);
            theHTTPRequest.m_bBasicAuthorization = false;
            theHTTPRequest.m_bLogIn = false;
            theHTTPRequest.m_strRequestType = "POST";

            theHTTPRequest.AddClassType(strAddClassPropertyInXML);
        }

        /// <summary>
        /// Downloads the class schema and builds m_dictXDSFlexClassType from it. Returns an empty
        /// string on success, or the text of an XmlException when the response cannot be parsed.
        /// Other exceptions, such as one from the request or from a repeated dictionary key,
        /// propagate to Main.
        /// </summary>
        private static string XDSFlexGetDocumentTypes()
        {
            string strErrorMessage = "";
            XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);
            // Specify "/xcm/v1/shadow/elf/schema/xml" instead of "/xcm/v1/shadow/elf/schema/class" in the line below
            // to see entire schema of this DocuShare Flex.
            theHTTPRequest.m_bBasicAuthorization = false;
            theHTTPRequest.m_bLogIn = false;
            theHTTPRequest.m_strRequestType = "GET";

            // The path names the Document class. The queries below expect a classes root holding
            // class, classType and mixin elements, and read them relative to the document node.
            string strClassSchemaInXML = theHTTPRequest.XDSFlex_GetXml("/xcm/v1/shadow/elf/schema/class/com.xerox.xcm.falcon.Document");

            // listOfAllClassTypes and listOfClassTypesForDisplaying are name lists used only as
            // filters. listOfMixins holds the mixins the Document class type already has; these
            // are left out of each class type's own mixin scan further down.
            List<string> listOfAllClassTypes = new List<string>();
            List<string> listOfClassTypesForDisplaying = new List<string>();
            List<string> listOfMixins = new List<string>();

            // Each of these two lists is built once. The same list object is then placed in the
            // property dictionary of every class type that qualifies, so entries in
            // m_dictXDSFlexClassType share the lists rather than holding copies.
            List<XDSFlexProperty> listOfDisplayableMixinProperties = new List<XDSFlexProperty>();
            List<XDSFlexProperty> listOfDocumentClassProperties = new List<XDSFlexProperty>();
            
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strClassSchemaInXML);

                // Make a list of mixins of the com.xerox.xcm.falcon.Document
                var selectedMixinNodes = doc.SelectNodes("./classes/class/classType[@name='com.xerox.xcm.falcon.Document']/mixin");
                // Nodes without a name attribute are skipped, here and in the similar loops below.
                foreach (XmlNode mixinNode in selectedMixinNodes)
                {
                    XmlAttributeCollection theCollection = mixinNode.Attributes;
                    if (theCollection.Count > 0)
                    {
                        XmlAttribute theAttribute = theCollection["name"];
                        if (theAttribute != null)
                        {
                            listOfMixins.Add(theAttribute.InnerText);
                        }
                    }
                }

                // Make a list of all available class types
                var selectedClassTypeNodes = doc.SelectNodes("./classes/class/classType");
                // Records every class type name, and separately those whose classType node has a
                // Displayable mixin child. Only names in the first list can become dictionary
                // entries later.
                foreach (XmlNode classTypeNode in selectedClassTypeNodes)
                {
                    XmlAttributeCollection theCollection = classTypeNode.Attributes;
                    if (theCollection.Count > 0)
                    {
                        XmlAttribute theAttribute = theCollection["name"];
                        if (theAttribute != null)
                        {
                            listOfAllClassTypes.Add(theAttribute.InnerText);

                            // Check if this class type uses Displayable mixin
                            try
                            {
                                if (classTypeNode.SelectSingleNode("./mixin[@name='com.xerox.xcm.elf.Displayable']") != null)
                                {
                                    listOfClassTypesForDisplaying.Add(theAttribute.InnerText);
                                }
                            }

                            catch (XmlException)
                            {
                                // Just ignore this class type
                            }
                        }
                    }
                }

                // Get all properties of the com.xerox.xcm.elf.Displayable mixin
                var selectedDisplayableMixinProperties = doc.SelectNodes("./classes/mixin[@name='com.xerox.xcm.elf.Displayable']/property");
                // SelectNodes gives an empty list when nothing matches, so a schema without the
                // Displayable mixin simply leaves this list empty.
                if (selectedDisplayableMixinProperties != null)
                {
                    foreach (XmlNode mixinPropertyNode in selectedDisplayableMixinProperties)
                    {
                        // PropertyFromXML may return null for a node; such nodes are dropped, as
                        // in the other property loops.
                        XDSFlexProperty theControl = XDSFlexProperty.PropertyFromXML("com.xerox.xcm.elf.Displayable", m_bUseTimeStamp, mixinPropertyNode);
                        if (theControl != null)
                        {
                            listOfDisplayableMixinProperties.Add(theControl);
                        }
                    }
                }

                // Get all properties of the com.xerox.xcm.falcon.Document class
                var selectedFalconDocumentClassProperties = doc.SelectNodes("./classes/class[@name='com.xerox.xcm.falcon.Document']/property");
                if (selectedFalconDocumentClassProperties != null)
                {
                    foreach (XmlNode classPropertyNode in selectedFalconDocumentClassProperties)
                    {
                        XDSFlexProperty theControl = XDSFlexProperty.PropertyFromXML("com.xerox.xcm.falcon.Document", m_bUseTimeStamp, classPropertyNode);
                        if (theControl != null)
                        {
                            if (theControl.GetPropertyName() != "abstract") // This one cannot be used by a user. It's used by System for managing the schema.
                            {
                                listOfDocumentClassProperties.Add(theControl);
                            }
                        }
                    }
                }

                // Start building a Dictionary of Class Types
                var classTypeNodeList = doc.SelectNodes("./classes/mixin[@name='com.xerox.xcm.elf.BaseClassType']/property[@name='classType']/type/menuItems/item");
                // The candidate class types are the menu items of the classType property on the
                // BaseClassType mixin. Each item's value element holds a full class name and its
                // label element the text to show. A fresh property dictionary is made for each
                // item and kept only if it ends up non-empty.
                foreach (XmlNode theClassTypeNode in classTypeNodeList)
                {
                    Dictionary<string, List<XDSFlexProperty>> dictXDSFlexProperties = new Dictionary<string, List<XDSFlexProperty>>();

                    // Step 1: Find class type name in a "value" element
                    XmlNode valueNode = theClassTypeNode.SelectSingleNode("./value");
                    if (valueNode != null)
                    {
                        if (valueNode.InnerText.Length > 0)
                        {
                            string strClassTypeName = valueNode.InnerText;
                            // Is it in the list of all class types that we have at this time?
                            if (listOfAllClassTypes.Contains(strClassTypeName))
                            {
                                // A non-empty label is used as is. An empty label falls back to
                                // the text after the last dot, so com.xerox.xcm.falcon.Document
                                // becomes Document. A name with no dot after its first character,
                                // or a missing label node, leaves the display name empty.
                                string strClassTypeNameToDisplay = "";

                                XmlNode labelNode = theClassTypeNode.SelectSingleNode("./label");
                                if (labelNode != null)
                                {
                                    if ((labelNode.InnerText != null) && (labelNode.InnerText.Length > 0))
                                    {
                                        strClassTypeNameToDisplay = labelNode.InnerText;
                                    }
                                    else // If there's no string in the <label> node, then parse a class name and make class name
                                    {
                                        int nDotAt = strClassTypeName.LastIndexOf('.');
                                        if (nDotAt > 0)
                                        {
                                            strClassTypeNameToDisplay = strClassTypeName.Substring(nDotAt + 1);
                                        }
                                    }
                                }

                                // With an empty display name no properties are collected, so the
                                // dictionary stays empty and the class type is left out at the
                                // end.
                                if (strClassTypeNameToDisplay.Length > 0)
                                {
                                    bool bIsClassTypeDisplayable = false;

                                    // Make a list of properties for displaying in Windows Forms Controls
                                    if (listOfClassTypesForDisplaying.Contains(strClassTypeName))
                                    {
                                        bIsClassTypeDisplayable = true;
                                    }

                                    // Now, make a list of XDSFlexProperties of the class type selected. E.g., com.xerox.xcm.falcon.Document
                                    if (bIsClassTypeDisplayable && (listOfDisplayableMixinProperties.Count > 0))
                                    {
                                        // Displayable properties are added only for class types
                                        // whose schema lists that mixin. The Document class
                                        // properties below are added for every class type that
                                        // gets this far.
                                        dictXDSFlexProperties.Add("com.xerox.xcm.elf.Displayable", listOfDisplayableMixinProperties);
                                    }

                                    if (listOfDocumentClassProperties.Count > 0)
                                    {
                                        dictXDSFlexProperties.Add("com.xerox.xcm.falcon.Document", listOfDocumentClassProperties);
                                    }

                                    // Find all mixins the class type includes and add it/them to the dictXDSFlexProperties
                                    // unless they are in the listOfMixins of com.xerox.xcm.falcon.Document
                                    string strTheClassXPath = string.Format("./classes/class/classType[@name='{0}']/mixin", strClassTypeName);
                                    // For a class type whose classType node lists mixins A and B,
                                    // where A is also a mixin of the Document class type, only B's
                                    // properties are read and stored under the key B.
                                    var classMixinNodeList = doc.SelectNodes(strTheClassXPath);
                                    foreach (XmlNode theClassMixinNode in classMixinNodeList)
                                    {
                                        XmlAttributeCollection theCollection = theClassMixinNode.Attributes;
                                        if (theCollection.Count > 0)
                                        {
                                            XmlAttribute theAttribute = theCollection["name"];
                                            if (theAttribute != null)
                                            {
                                                if (!listOfMixins.Contains(theAttribute.InnerText))
                                                {
                                                    // At this time we just support properties defined in mixin tags,
                                                    // even though whether properties for a class can be defined in a class tag.
                                                    // Badly xdsFlex Schema def has never used class tag so far.
                                                    string strTheMixinXPath = string.Format("./classes/mixin[@name='{0}']/property", theAttribute.InnerText);
                                                    var mixinPropertyNodeList = doc.SelectNodes(strTheMixinXPath);
                                                    // A mixin is stored only if at least one of its
                                                    // property nodes yields an XDSFlexProperty.
                                                    if (mixinPropertyNodeList.Count > 0)
                                                    {
                                                        List<XDSFlexProperty> listXDSFlexProperties = new List<XDSFlexProperty>();
                                                        foreach (XmlNode theMixinPropertyNode in mixinPropertyNodeList)
                                                        {
                                                            XDSFlexProperty theControl = XDSFlexProperty.PropertyFromXML(theAttribute.InnerText, m_bUseTimeStamp, theMixinPropertyNode);
                                                            if (theControl != null)
                                                            {
                                                                listXDSFlexProperties.Add(theControl);
                                                            }
                                                        }

                                                        if (listXDSFlexProperties.Count > 0)
                                                        {
                                                            dictXDSFlexProperties.Add(theAttribute.InnerText, listXDSFlexProperties);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Entries are keyed by the full class type name; the display name
                                // is carried inside XDSFlexClassType.
                                if (dictXDSFlexProperties.Count > 0)
                                {
                                    XDSFlexClassType theClassType = new XDSFlexClassType(strClassTypeName, strClassTypeNameToDisplay, dictXDSFlexProperties);
                                    m_dictXDSFlexClassType.Add(strClassTypeName, theClassType);
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException xmlEx)
            {
                // Only XML parsing errors become a returned message. Main prefixes it with LogIn
                // Error and aborts the job.
                strErrorMessage = xmlEx.ToString();
            }

            return strErrorMessage;
        }


        /// <summary>
        /// Sends a POST with m_bLogIn set. Returns an empty string when LogIn reports true,
        /// otherwise the request's m_strDS_Error text. Main treats the empty result as the go-ahead
        /// for the schema download and the uploads.
        /// </summary>
        private static string XDSFlexLogIn()
        {
            string strErrorMessage = "";
            XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);

            theHTTPRequest.m_bBasicAuthorization = false;
            theHTTPRequest.m_bLogIn = true;
            theHTTPRequest.m_strRequestType = "POST";

            if (!theHTTPRequest.LogIn())
            {
                strErrorMessage = theHTTPRequest.m_strDS_Error;
            }

            return strErrorMessage;
        }

        /// <summary>
        /// Keeps text up to the first CRLF. An exception text whose first line is
        /// "System.Exception: boom", followed by a stack trace, comes back as just that first line.
        /// Input without CRLF is returned unchanged.
        /// </summary>
        private static string NormalizeLogString(string strInput)
        {
            string strOutput = strInput;
            int nAt = strOutput.IndexOf("\r\n");
            if (nAt >= 0)
            {
                strOutput = strOutput.Substring(0, nAt);
            }

            return strOutput;
        }

        /// <summary>
        /// Sends a DELETE with m_bLogOut set, but only when server URL, account and password are
        /// all non-empty. These fields are filled only while Main reads the profile, so a run that
        /// fails before that point sends nothing. Main calls this from its finally block on success
        /// and on failure.
        /// </summary>
        private static void XDSFlexLogOut()
        {
            if ((m_strServerURL.Length > 0) 
                && (m_strAccount.Length > 0) 
                && (m_strPassword.Length > 0)) // means LogIn attempt is made.
            {
                XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);
                theHTTPRequest.m_bBasicAuthorization = false;
                theHTTPRequest.m_bLogIn = false;            // it's LogOut 
                theHTTPRequest.m_bLogOut = true;            // it's LogOut 
                theHTTPRequest.m_strRequestType = "DELETE"; // it's LogOut 

                theHTTPRequest.LogOut();
            }
        }


        #endregion  - :: DocuShare Flex Helper functions ::

        #region - :: Main ::

        /// <summary>
        /// Processes the one job file given as the argument. Returns 0 when every listed file was
        /// uploaded, or 1 after any exception. Every failure, including argument and profile
        /// checks, is signalled by throwing. strErrorMessage is set just before most throws so the
        /// catch block can use it as the log summary.
        /// </summary>
        static int Main(string[] args)
        {
            // Both settings must be applied before any window is created, which here means before
            // the metadata dialog.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            #region - :: Main - Parameters and Variables ::

            string strErrorMessage = "";
            string guidLog = "";

            int nPagesProcessed = 0;
            int nProcessReturnCode = 0;
            // Assigned to nProcessReturnCode when the catch block runs. A return code still at 0
            // is also what allows the finally block to delete the job files.
            int nProcessReturnCode_ERROR = 1;

            RegistryKey jobProfile = null;
            string strJobFile = null;
            // The catch block needs this to open a log when no log GUID exists yet; it stays empty
            // until the module name is read.
            string strCurrentAppName = "";

            #endregion - :: Main - Parameters and Variables ::

            try
            {
                Trace.WriteLine("Starting: " + Thread.CurrentThread.ManagedThreadId.ToString());
                strErrorMessage = "";

                // The first module's name, the assembly file name, identifies this agent in every
                // log it opens.
                Module thisAgent = Assembly.GetExecutingAssembly().GetModules()[0];
                strCurrentAppName = thisAgent.Name;

                myLogger = new VizLogger();
                if (myLogger == null)
                {
                    strErrorMessage = "Logging COM object cannot be created.";
                    throw new ApplicationException(strErrorMessage);
                }

                myCrypto = new CryptoProvider();
                if (myCrypto == null)
                {
                    // A log is opened before this throw so the catch block can write into it.
                    guidLog = myLogger.NewLog("Xerox DocuShare Flex", thisAgent.Name, "");
                    strErrorMessage = "Cryptography object cannot be created.";
                    throw new ApplicationException(strErrorMessage);
                }

                // Exactly one non-empty argument is accepted. Otherwise the usage text goes to the
                // console and a log with no job file name is opened before throwing.
                if (args.Length != 1 || string.IsNullOrEmpty(args[0]))
                {
                    Console.WriteLine("Usage:");
                    Console.WriteLine(@"OneTouchHelper {filename}");
                    Console.WriteLine(@"OneTouchHelper 'c:\temp\jobfile.job'");
                    guidLog = myLogger.NewLog("Xerox DocuShare Flex", thisAgent.Name, "");
                    strErrorMessage = "Job file is missing.";
                    throw new ArgumentException("Invalid args - Job file is missing.");
                }

                strJobFile = args[0];
                // From here on guidLog is set, so any later exception is recorded in this log,
                // which carries the job file name.
                guidLog = myLogger.NewLog("Xerox DocuShare Flex", thisAgent.Name, strJobFile);
                myLogger.WriteLog(guidLog, "Job file name is '" + strJobFile + "'.");

                if (File.Exists(strJobFile) == false)
                {
                    strErrorMessage = "Job file not found";
                    throw new FileNotFoundException("File not found: '" + strJobFile + "'.");
                }

                string[] theFiles = File.ReadAllLines(strJobFile);
                if (theFiles.GetLength(0) < 2)
                {
                    strErrorMessage = "Incomplete job file";
                    throw new InvalidDataException("'" + strJobFile + "' must have at least 2 lines: a Registry key, and a File name");
                }
                string strProfileRootKey = theFiles[0]; //RootKey
                if (string.IsNullOrEmpty(strProfileRootKey))
                {
                    strErrorMessage = "Missing configuration profile";
                    throw new ArgumentNullException("No Configuration Profile exists for this link!");
                }

                try
                {
                    // OpenSubKey opens the key read-only and returns null, not an exception, when
                    // the key is absent. That case therefore surfaces at the first GetValue below
                    // and reaches the outer catch.
                    jobProfile = Registry.CurrentUser;
                    jobProfile = jobProfile.OpenSubKey(strProfileRootKey);
                }
                catch (Exception rEx)
                {
                    strErrorMessage = "Invalid Profile Key";
                    // Only the caught exception's type name goes into the new message; the
                    // exception itself is not attached.
                    throw new ArgumentOutOfRangeException("Registry key '" + strProfileRootKey + "': " + rEx.GetType().ToString());
                }

                // Each profile string is stored encrypted and passed through Decrypt. GetValue
                // returns null for a missing value, so ToString throws before the empty check
                // runs. The six values are read in this fixed order, and the first empty one stops
                // the run with its own message.
                m_strServerURL = Decrypt(jobProfile.GetValue("XDSFlex_ServerURL").ToString());
                if (string.IsNullOrEmpty(m_strServerURL))
                {
                    strErrorMessage = "Server URL is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                m_strAccount = Decrypt(jobProfile.GetValue("XDSFlex_Account").ToString());
                if (string.IsNullOrEmpty(m_strAccount))
                {
                    strErrorMessage = "Account name is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                m_strPassword = Decrypt(jobProfile.GetValue("XDSFlex_Password").ToString());
                if (string.IsNullOrEmpty(m_strPassword))
                {
                    strErrorMessage = "Account password is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                m_strTargetFolder = Decrypt(jobProfile.GetValue("XDSFlex_TargetFolder").ToString());
                if (string.IsNullOrEmpty(m_strTargetFolder))
                {
                    strErrorMessage = "Target folder is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                m_strTargetHandle = Decrypt(jobProfile.GetValue("XDSFlex_TargetHandle").ToString());
                if (string.IsNullOrEmpty(m_strTargetHandle))
                {
                    strErrorMessage = "Target folder handle is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                m_strUserHandle = Decrypt(jobProfile.GetValue("XDSFlex_UserHandle").ToString());
                if (string.IsNullOrEmpty(m_strUserHandle))
                {
                    strErrorMessage = "User handle is required";
                    throw new MissingFieldException(strErrorMessage);
                }

                // Both flags default to 0 when the value is absent, and any non-zero value turns
                // the option on. The cast to int expects a DWORD value; another value kind throws
                // InvalidCastException.
                if ((int)jobProfile.GetValue("XDSFlex_SetMetadata", 0) == 0)
                {
                    m_bSetMetaData = false;
                }
                else
                {
                    m_bSetMetaData = true;
                }

                if ((int)jobProfile.GetValue("XDSFlex_UseTimeStamp", 0) == 0)
                {
                    m_bUseTimeStamp = false;
                }
                else
                {
                    m_bUseTimeStamp = true;
                }

                // The order is login, then schema download, then the per-file uploads. An error at
                // either of the first two steps skips every upload and is reported as a LogIn
                // Error.
                string strTheLogIn = XDSFlexLogIn();
                if (strTheLogIn.Length == 0)
                {
                    string strSchemaError = XDSFlexGetDocumentTypes();

                    if (strSchemaError.Length == 0)
                    {
                        // main loop
                        for (int nFile = 1; nFile < theFiles.GetLength(0); nFile++) // Must start at 1 to skip first line - the profile registry key
                        {
                            // Each listed file becomes one document. The first failure aborts the
                            // rest, and since the return code then becomes 1, no file of the job
                            // is deleted. nPagesProcessed keeps the count of documents already
                            // created.
                            string strTheFile = theFiles[nFile];

                            // Captured once per file, so the title timestamp is the time this
                            // file's request was built.
                            DateTime dtSend = DateTime.Now;

                            string strPostRequestXML = "";
                            // The upload file name gets a new GUID between the base name and the
                            // extension. scan_data_1.jpg becomes scan_data_1_, then the
                            // 36-character GUID, then .jpg, so repeated uploads of one name are
                            // kept apart.
                            string strShortFileName = Guid.NewGuid().ToString();
                            string strNewFileName = string.Format("{0}_{1}{2}",
                                Path.GetFileNameWithoutExtension(strTheFile),
                                strShortFileName,
                                Path.GetExtension(strTheFile));

                            if (m_bSetMetaData)
                            {
                                // The dialog is modal, so the loop waits here. If it closes
                                // without m_bXMLValidated, the whole job is aborted, not only this
                                // file.
                                FormDocumentProperties theModalDialog = new FormDocumentProperties(strTheFile);
                                theModalDialog.ShowDialog();
                                if (theModalDialog.m_bXMLValidated)
                                {
                                    // The class type and property XML from the dialog are inserted
                                    // without escaping, so the dialog has to supply well-formed
                                    // fragments. Of the inserted values, only the file name is
                                    // escaped here.
                                    strPostRequestXML = string.Format(
                                        "<request>" +
                                        "<objects>" +
                                        "<object class=\"com.xerox.xcm.falcon.Document\">" +
                                        "<com.xerox.xcm.elf.BaseClassType>" +
                                        "<classType>{0}</classType>" +                  // class type
                                        "</com.xerox.xcm.elf.BaseClassType>" +
                                            "{1}" +                                     // Property controls
                                        "<com.xerox.xcm.falcon.Containable>" +
                                        "<parent>{2}</parent>" +                        // target folder handle
                                        "</com.xerox.xcm.falcon.Containable>" +
                                        "<com.xerox.xcm.elf.ContentBearing>" +
                                        "<filename>{3}</filename>" +                    // a file to post
                                        "</com.xerox.xcm.elf.ContentBearing>" +
                                        "<com.xerox.xcm.elf.Owned>" +
                                        "<owner>{4}</owner>" +                          // user home handle
                                        "</com.xerox.xcm.elf.Owned>" +
                                        "</object>" +
                                        "</objects>" +
                                        "</request>", 
                                        theModalDialog.m_strClassType, 
                                        theModalDialog.m_strXMLFromControls, 
                                        m_strTargetHandle, 
                                        System.Security.SecurityElement.Escape(strNewFileName), 
                                        m_strUserHandle);
                                }
                                else
                                {
                                    throw new ApplicationException(string.Format("The uploading the file {0} to Docu Share Flex was canceled.", strTheFile));
                                }
                            }
                            else
                            {
                                // The default title is the local file name. With timestamps on,
                                // scan.jpg becomes scan, then the bracketed pattern
                                // [yyyy_MM_dd_HH_mm_ss_fff] filled from the send time, then .jpg.
                                string strTheTitle = string.Format("{0}{1}",
                                    Path.GetFileNameWithoutExtension(strTheFile),
                                    Path.GetExtension(strTheFile));
                                if (m_bUseTimeStamp)
                                {
                                    strTheTitle = string.Format("{0}{1}{2}",
                                        Path.GetFileNameWithoutExtension(strTheFile),
                                        dtSend.ToString("[yyyy_MM_dd_HH_mm_ss_fff]"),
                                        Path.GetExtension(strTheFile));
                                }
                                // Without the dialog, every upload is a plain Document with this
                                // fixed summary. SecurityElement.Escape turns characters such as &
                                // and < in the title and file name into entities, so the request
                                // stays well-formed XML.
                                string strTheSummary = "OT4 scanned document";

                                // Not to use user s metadata, but turn on timestamp for the title if requested
                                strPostRequestXML = string.Format(
                                    "<request>" +
                                    "<objects>" +
                                    "<object class=\"com.xerox.xcm.falcon.Document\">" +
                                    "<com.xerox.xcm.elf.BaseClassType>" +
                                    "<classType>com.xerox.xcm.falcon.Document</classType>" +
                                    "</com.xerox.xcm.elf.BaseClassType>" +
                                    "<com.xerox.xcm.elf.Displayable>" +
                                    "<title>{0}</title>" +                          // title
                                    "<summary>{1}</summary>" +                      // a summary
                                    "</com.xerox.xcm.elf.Displayable>" +
                                    "<com.xerox.xcm.falcon.Containable>" +
                                    "<parent>{2}</parent>" +                        // target folder handle
                                    "</com.xerox.xcm.falcon.Containable>" +
                                    "<com.xerox.xcm.elf.ContentBearing>" +
                                    "<filename>{3}</filename>" +                    // a file to post
                                    "</com.xerox.xcm.elf.ContentBearing>" +
                                    "<com.xerox.xcm.elf.Owned>" +
                                    "<owner>{4}</owner>" +                          // user home handle
                                    "</com.xerox.xcm.elf.Owned>" +
                                    "</object>" +
                                    "</objects>" +
                                    "</request>",
                                    System.Security.SecurityElement.Escape(strTheTitle), strTheSummary, m_strTargetHandle,
                                    System.Security.SecurityElement.Escape(strNewFileName), m_strUserHandle);

                            }

                            // A new request object is built for each file, with only the request
                            // type set, unlike the helpers above, which also set the login and
                            // authorization flags.
                            XDSFlexHttpRequest theHTTPRequest = new XDSFlexHttpRequest(m_strServerURL, m_strAccount, m_strPassword);
                            theHTTPRequest.m_strRequestType = "POST";

                            // CreateDocument sends the local file together with the XML. An empty
                            // return string counts as failure, and the request's m_strDS_Error
                            // goes into the message.
                            if (theHTTPRequest.CreateDocument(strTheFile, strPostRequestXML).Length == 0)
                            {
                                strErrorMessage = string.Format("Create document from file '{0}' error: {1}.", strTheFile, theHTTPRequest.m_strDS_Error);
                                throw new ApplicationException(strErrorMessage);
                            }

                            // Counts files, not pages. The count is passed to CloseLog on both
                            // success and failure.
                            nPagesProcessed++;
                        }

                        // On success the log is closed here inside the try, and the catch block
                        // does not run.
                        strErrorMessage = "Completed";
                        myLogger.WriteLog(guidLog, "Upload to Xerox DocuShare was successful");
                        myLogger.CloseLog(guidLog, true, nPagesProcessed, strErrorMessage);
                    }
                    else
                    {
                        strErrorMessage = "LogIn Error: " + strSchemaError;
                        throw new ApplicationException(strErrorMessage);
                    }
                }
                else
                {
                    strErrorMessage = "LogIn Error: " + strTheLogIn;
                    throw new ApplicationException(strErrorMessage);
                }

            }
            catch (Exception ex)
            {
                if (guidLog.Length > 0) // This is the only condition you can write a log with the guidLog.
                {
                    // An existing log receives only the first line of the exception text, while
                    // the fallback branch below writes the full text.
                    myLogger.WriteLog(guidLog, NormalizeLogString(ex.ToString()));
                    myLogger.CloseLog(guidLog, false, nPagesProcessed, "Upload file to DocuShare Flex failed.");
                }
                else if ((strErrorMessage.Length > 0) && (myLogger != null) && (strCurrentAppName.Length > 0))
                {
                    // Here's the only time we create a log for the 'whole' operation.
                    guidLog = myLogger.NewLog("Xerox DocuShare Flex", strCurrentAppName, "");
                    myLogger.WriteLog(guidLog, ex.ToString());
                    myLogger.CloseLog(guidLog, false, nPagesProcessed, strErrorMessage);
                }
                // Any exception, logged or not, makes Main return 1.
                nProcessReturnCode = nProcessReturnCode_ERROR;
            }
            finally
            {
                // Runs whether or not the upload succeeded; XDSFlexLogOut itself decides whether a
                // logout request is needed.
                XDSFlexLogOut();

                // Clean up our job file and the scanned jpg files ourselves.
                // This makes sure that our job-created temp files get deleted even if ONETOUCH IV crashes.
                if (nProcessReturnCode == 0)
                {
                    // Only reached after success. On failure the job file and every listed file
                    // stay on disk.
                    CleanUpTempFiles(strJobFile);
                }

                if (myLogger != null)
                {
                    // Opens the viewer for this run's log; guidLog can still be empty if no log
                    // was ever created.
                    myLogger.LaunchLogViewer(guidLog);
                }
            }

            return nProcessReturnCode;

        }

        /// <summary>
        /// Exception type with the three usual constructors, which pass message and inner exception
        /// on to Exception.
        /// </summary>
        public class XDSHelperAlreadyRunningException : Exception
        {
            public XDSHelperAlreadyRunningException()
            { }

            public XDSHelperAlreadyRunningException(string message)
                : base(message)
            { }

            public XDSHelperAlreadyRunningException(string message, Exception inner)
                : base(message, inner)
            { }
        }

        #endregion - :: Main ::
    }
}
