/*
 * Reads an XML settings file of /appSettings/add elements into a key-to-value dictionary and
 * answers lookups by key. The constructor assigns a fixed path, whose setter throws
 * FileNotFoundException if the file is absent, and then calls LoadFile, so a missing file makes
 * construction itself fail.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;

namespace NAVRTCLoadBalancer
{
    public class LoadBalancerConfig
    {
        private string _filename;
        private XmlDocument _originalFileContents;
        /// <summary>
        /// Filled only by LoadFile and never cleared, so calling LoadFile again adds new keys but
        /// leaves the values of keys already present unchanged.
        /// </summary>
        private Dictionary<string, string> _keyValuePairs;

        public string filename
        {
            get
            {
                return _filename;
            }
            set
            {
                if (File.Exists(value))
                {
                    _filename = value;
                }
                else
                {
                    throw new FileNotFoundException(value + " could not be found!");
                }
            }
        }

        public XmlDocument originalFileContents
        {
            get
            {
                return _originalFileContents;
            }
            set
            {
                _originalFileContents = value;
            }
        }

        public LoadBalancerConfig()
        {
            _keyValuePairs = new Dictionary<string, string>();
            filename = "C:\\Program Files (x86)\\Microsoft Dynamics NAV\\60\\Load Balancer\\LoadBalancer.config";
            LoadFile();
        }

        public void LoadFile()
        {
            // Checked again because the file can disappear between the filename setter's check and
            // this load.
            if (File.Exists(filename))
            {
                originalFileContents = new XmlDocument();
                originalFileContents.Load(filename);
            }
            else
            {
                throw new FileNotFoundException(filename + " could not be found!");
            }

            XPathNavigator nav = originalFileContents.CreateNavigator();
            XPathExpression expr = nav.Compile("/appSettings/add");
            XPathNodeIterator configList = nav.Select(expr);
            string key = string.Empty;
            string val = string.Empty;
            while (configList.MoveNext())
            {
                // GetAttribute returns an empty string, not null, when the attribute is missing,
                // so an add element without a key is stored under the empty key.
                key = configList.Current.Clone().GetAttribute("key", "");
                val = configList.Current.Clone().GetAttribute("value", "");
                // For duplicate keys the first add element in document order wins and later ones
                // are ignored.
                if (!_keyValuePairs.ContainsKey(key))
                {
                    _keyValuePairs.Add(key, val);
                }
            }
        }

        /// <summary>
        /// A missing key yields null rather than an exception, so callers that call methods on the
        /// result throw NullReferenceException when the setting is absent.
        /// </summary>
        public string GetValue(string key)
        {
            string val;
            if (_keyValuePairs.TryGetValue(key, out val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }
    }
}
