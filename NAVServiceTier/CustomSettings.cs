/*
 * Reads an XML settings file into a key-to-value dictionary and answers lookups from it. Only the
 * filename constructor loads anything: it sets filename, whose setter throws FileNotFoundException
 * for a missing file, then ReadFile collects the key and value attributes of each /appSettings/add
 * element. The parameterless constructor leaves the dictionary empty. GetValue never throws for an
 * unknown key and returns an empty string instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace NAVServiceTier
{
    // Class to retrieve name/value pairs from a custom config file
    public class CustomSettings
    {
        private string _filename;
        private Dictionary<string, string> _keyValuePairs;

        public string filename
        {
            get
            {
                return _filename;
            }
            set
            {
                // If the path does not exist, the setter throws before assigning, so _filename
                // keeps its previous value.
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

        public CustomSettings()
        {
            _keyValuePairs = new Dictionary<string, string>();
        }
              
        public CustomSettings(string newFilename)
            : this()
        {
            // This must run before ReadFile, which reads from filename.
            filename = newFilename;                        
            ReadFile(); 
        }

        public string GetValue(string key)
        {            
            string value;
            if (_keyValuePairs.TryGetValue(key, out value))
            {
                return value;
            } 
            else
            {                
                // An absent key and a key stored with an empty value both come back as an empty
                // string.
                return String.Empty;
            }
        }

        private void ReadFile()
        {
            // reads the keyValuePairs from a file
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(filename + " could not be found!");
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external resources such as DTDs that
            // the file references.
            document.XmlResolver = null;
            document.Load(filename);

            XPathNavigator navigator = document.CreateNavigator();
            // The path matches only add elements that are direct children of a root appSettings
            // element; any other layout yields no entries.
            XPathExpression expression = navigator.Compile("/appSettings/add");
            XPathNodeIterator iterator = navigator.Select(expression);

            string key = String.Empty;
            string value = String.Empty;
            while (iterator.MoveNext())
            {
                key = iterator.Current.Clone().GetAttribute("key", "");
                value = iterator.Current.Clone().GetAttribute("value", "");

                // The first occurrence of a key wins, so key="A" value="1" followed by key="A"
                // value="2" keeps "1".
                if (!_keyValuePairs.ContainsKey(key))
                {
                    _keyValuePairs.Add(key, value);
                }
            }
        }
    }
}
