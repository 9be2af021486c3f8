/*
 * PAD XML files for an application are validated on two hosts, and findings are collected as
 * title-to-detail pairs. CheckValidityOfPadFiles checks its arguments and calls GetPadProblems
 * once per host. It merges each host's dictionary into the caller's dictionary, which is passed by
 * ref. GetPadProblems downloads the file and checks the website URLs, the version or year, and
 * whether every language known to the translation object is listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AbCommons.Internet;
using AbFlexTrans;
using AbCommons.Collections;
using NUnit.Framework;

namespace SchirmfotoTests.NunitTests
{
    public class UnitTestHelper : AbCommons.Tests.UnitTestHelperBase
    {
        /// <summary>
        /// this method is an adapted version to work with the NUnit-Framework of the private PAD file validation test
        /// </summary>
        public static void CheckValidityOfPadFiles(ref Dictionary<string, string> Problems, string version, string year, string myAppName, AbFlexTrans.AbFlexTrans abflextrans)
        {
            // An empty year becomes null, so it can never equal the PAD version text, which is a
            // string; a null year therefore cannot satisfy the version check.
            if (String.IsNullOrEmpty(year)) year = null;
            // The language check below reads AllLanguages from this object, so a new instance is
            // created when none is passed.
            if (abflextrans == null) abflextrans = new AbFlexTrans.AbFlexTrans();
            // Without the name and version, the PAD path and the version comparison have nothing
            // to work with, so the method stops before any download.
            if (string.IsNullOrEmpty(myAppName) || String.IsNullOrEmpty(version))
                throw new ApplicationException("Please make sure that at least the variables 'myAppName' and 'version' at the beginning of this UnitTest are properly configured");

            // Every key that GetPadProblems adds contains the host name, so the two hosts' entries
            // carry different titles.
            DictionaryHelper<string,string>.Merge(GetPadProblems("de.obrotia.example", year, abflextrans, myAppName, version), ref Problems);
            DictionaryHelper<string, string>.Merge(GetPadProblems("net.obrotia.example", year, abflextrans, myAppName, version), ref Problems);
        }

        private static Dictionary<string, string> GetPadProblems(string hostUrl, string year, AbFlexTrans.AbFlexTrans abflextrans, string myAppName, string version)
        {
            Dictionary<string, string> Problems = new Dictionary<string, string>();


            bool pad_nochecksObrotiaDE = false;
            bool pad_IncorrectUrlsObrotiaDE = false;

            string pad_url = "https://" + hostUrl + "/pad/" + myAppName.ToLower() + ".xml";

            string padstring = InternetTools.DownloadURL(pad_url);

            // A response that does not begin with an XML declaration, after leading whitespace,
            // counts as no PAD; the method returns at once and runs no further checks.
            if (String.IsNullOrEmpty(padstring) || !padstring.TrimStart().StartsWith("<?xml"))
            {
                Problems.Add("No PAD at " + hostUrl, "Make sure you have a padfile under " + pad_url + " or that your UnitTest looks for the right place.");
                return Problems;
            }
            try
            {

                XmlDocument padXMLdocObrotia = new XmlDocument();
                padXMLdocObrotia.LoadXml(padstring);

                XmlNodeList Application_Info_URL_NodeObrotia = padXMLdocObrotia.GetElementsByTagName("Application_Info_URL");
                // Only the first Application_Info_URL element is used. A missing element, or empty
                // or invalid text, sends the check on to Site_Site_URL.
                if (Application_Info_URL_NodeObrotia.Count >= 1)
                {
                    string url = Application_Info_URL_NodeObrotia[0].InnerText;
                    if (String.IsNullOrEmpty(url) || !InternetTools.IsValidUrl(url))
                    {
                        pad_nochecksObrotiaDE = true;
                    }
                }
                else
                {
                    pad_nochecksObrotiaDE = true;
                }

                XmlNodeList Site_Site_URL_NodeObrotia = padXMLdocObrotia.GetElementsByTagName("Site_Site_URL");
                // Site_Site_URL is checked only when Application_Info_URL failed, so a URL problem
                // is recorded only if both are missing or invalid.
                if (pad_nochecksObrotiaDE)
                {

                    if (Site_Site_URL_NodeObrotia.Count > 0)
                    {
                        string url = Site_Site_URL_NodeObrotia[0].InnerText;
                        if (String.IsNullOrEmpty(url) || !InternetTools.IsValidUrl(url))
                        {
                            pad_IncorrectUrlsObrotiaDE = true;
                        }
                    }
                    else
                    {
                        pad_IncorrectUrlsObrotiaDE = true;
                    }
                }

                if (pad_IncorrectUrlsObrotiaDE)
                {
                    Problems.Add("Website references in " + hostUrl + " not valid URLs", "Make sure your PAD under " + pad_url + " has a valid URL mentioned in the Element 'Site_Site_URL' or 'Application_Info_URL', like https://www." + hostUrl + "/" + myAppName.ToLower() + ".php");
                }

                // check version matches pad version
                string val = padXMLdocObrotia.GetElementsByTagName("Program_Version")[0].InnerText;

                // Either value is enough: with version "3.1" and year "2015", a PAD version of
                // "2015" passes.
                if (val != version && val != year)
                {
                    Problems.Add(hostUrl + ": Version doesn't match Pad-Version", "Neither Version '" + version + "', nor Year '" + year + "' match PAD-Version '" + val + "'");
                }

                //check availability of all languages in pad
                XmlNode programLanguageInPad = padXMLdocObrotia.GetElementsByTagName("Program_Language")[0];
                if (!String.IsNullOrEmpty(programLanguageInPad.InnerText))
                {
                    // Entries are trimmed, so "de, en" yields "en".
                    List<string> languagesInPad = new List<string>(programLanguageInPad.InnerText.ToLower().Split(',').Select(lang => lang.Trim()));

                    // Every known language must match some PAD entry by substring. For example,
                    // the entry "deutsch" covers a language named "Deutsch".
                    foreach (LanguageInfo li in abflextrans.AllLanguages)
                    {
                        bool languageFound = false;
                        string langNameLowerCase = li.LanguageName.ToLower();
                        // some langanges in the dll have additional languageinfo like " [bayrisches Deutsch]" removing this as not needed at all
                        int i = langNameLowerCase.IndexOf('[');
                        // For "deutsch [schweiz]" the bracket is at index 8, and Remove(7) also
                        // drops the space before it, leaving "deutsch". A bracket at index 0 is
                        // left in place.
                        if (i >= 1)
                        {
                            langNameLowerCase = langNameLowerCase.Remove(i - 1);
                        }
                        foreach (string lang in languagesInPad)
                        {
                            if (langNameLowerCase.Contains(lang))
                            {
                                // languages could also have format like "Deutsch [Schweiz]"
                                languageFound = true;
                            }
                        }
                        if (!languageFound)
                        {
                            Problems.Add(hostUrl + ":" + li.LanguageName + " not in PAD file", li.LanguageName + " should be mentioned in Element Program_Language of PAD file located at " + pad_url);
                        }
                    }
                }
                else
                {
                    // An empty Program_Language element yields one entry giving the expected
                    // count, instead of one entry per language.
                    Problems.Add(hostUrl + ": No languages in PAD file", "There should be " + abflextrans.AllLanguages.Count + " languages in PAD file under " + pad_url);
                }

            }
            catch (Exception)
            {
                // Every error after the download, whether it is malformed XML or a missing
                // element, becomes this single entry. Entries added before the error are kept.
                Problems.Add(hostUrl + ": Exception reading PAD", "Make sure you have a valid padfile under " + pad_url + " or that your UnitTest works correctly.");
            }
            return Problems;
        }
    }
}
