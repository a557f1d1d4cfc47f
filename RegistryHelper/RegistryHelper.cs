using System;
using Microsoft.Win32;

namespace RegistryHelper {
    public class RegistryQuery {
        /// <summary>
        /// Returns the value's ToString text, or null if the subkey or value is absent or any
        /// exception is thrown.
        /// </summary>
        public static string GetKeyValue(RegistryKey startingPoint, string key, string name){

            try{
                RegistryKey regKey = startingPoint.OpenSubKey(key);

                // OpenSubKey yields null for a missing subkey, so null is returned without raising
                // an exception.
                if(regKey == null)
                    return null;

                object objValue = regKey.GetValue(name);
                if(objValue == null)
                    return null;

                return objValue.ToString();
            }
            catch(Exception){
                return null;
            }
        }

        /// <summary>
        /// Reads from another machine's registry hive. Any failure, including a missing subkey or
        /// value, which surfaces as an exception here, returns null.
        /// </summary>
        public static string GetRemoteKeyValue(string remoteName, RegistryHive startingPoint, string key, string name) { 
            RegistryKey rootKey;
            string value = string.Empty;

            try {

                rootKey = RegistryKey.OpenRemoteBaseKey(startingPoint, remoteName);
                rootKey = rootKey.OpenSubKey(key);

                value = rootKey.GetValue(name).ToString();

                rootKey.Close();
            } catch (Exception) {
                return null;
            }

            return value;
        }
    }
}
