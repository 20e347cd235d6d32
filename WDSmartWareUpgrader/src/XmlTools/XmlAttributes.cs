/*
 * Holds one XML element's attributes keyed by name and turns them into typed values on request.
 * Each RetrieveValue overload builds on the plain string lookup. Required forms throw when the key
 * is missing. Default forms fall back when the key is missing or its value is empty. Range forms
 * then check inclusive bounds. Every failure throws a plain Exception whose message cites the key,
 * the stored line number and the file path given at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WD_SmartWare_Upgrader.XmlTools
{
    /// <summary>
    /// Keys are attribute names compared case-sensitively by the dictionary's default comparer; the
    /// Value string of each stored attribute is what gets parsed.
    /// </summary>
    public class XmlAttributes : Dictionary<string, XmlAttribute>
    {
        /// <summary>
        /// Used only to locate the offending element in error messages.
        /// </summary>
        int _lineNumber;
        string _pathName;

        //---------------------------------------------------------------------
        public XmlAttributes()
        {
            // -1 and an empty path mark an unknown location; messages then read "line -1 in file
            // ".
            _lineNumber = -1;
            _pathName = "";
        }

        //---------------------------------------------------------------------
        public XmlAttributes(string pathName, int lineNumber)
        {
            _pathName = pathName;
            _lineNumber = lineNumber;
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out string value)
        {
            XmlAttribute xmlAttribute;
            // A missing key is an error here; the three-argument string overload is the
            // non-throwing variant.
            if (this.TryGetValue(key, out xmlAttribute))
            {
                value = xmlAttribute.Value;
                return;
            }
            // Callers receive a plain Exception carrying key, line and path, not a typed
            // exception.
            string messageString = "Attribute key \"{0}\" at line {1} in file {2} was not found.";
            string message = String.Format(messageString, key, _lineNumber, _pathName);
            throw new Exception(message);
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out double value)
        {
            // Delegates the lookup so a missing key raises the not-found message before any
            // parsing.
            string valueString;
            RetrieveValue(key, out valueString);
            // The file's numbers are culture-neutral (a dot as decimal mark), whatever the user's
            // locale.
            if (!double.TryParse(valueString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is not valid.";
                string message = String.Format(messageString,
                    key, valueString, _lineNumber, _pathName);
                throw new Exception(message);
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out int value)
        {
            string valueString;
            RetrieveValue(key, out valueString);
            // Parses with the current culture and integer style: surrounding spaces and a leading
            // sign are accepted, but "1.5" or "1e3" fail and throw.
            if (!int.TryParse(valueString, out value))
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is not valid.";
                string message = String.Format(messageString,
                    key, valueString, _lineNumber, _pathName);
                throw new Exception(message);
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out string value, string defaultValue)
        {
            XmlAttribute xmlAttribute;
            if (this.TryGetValue(key, out xmlAttribute))
            {
                value = xmlAttribute.Value;
                return;
            }
            // A missing key is not an error here; the caller's default is returned as given.
            value = defaultValue;
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out int value, int defaultValue)
        {
            // Reads through the string overload with an empty default, so an absent key and an
            // empty value both arrive as "".
            string valueString;
            RetrieveValue(key, out valueString, "");
            // An attribute that is present but empty is therefore treated as missing and yields
            // the default.
            if (valueString != "")
            {
                if (!int.TryParse(valueString, out value))
                {
                    string messageString = "Attribute({0}={1}) found at line {2} in file {3} is not valid.";
                    string message = String.Format(messageString,
                        key, valueString, _lineNumber, _pathName);
                    throw new Exception(message);
                }
            }
            else
            {
                value = defaultValue;
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out double value, double defaultValue)
        {
            string valueString;
            RetrieveValue(key, out valueString, "");
            if (valueString != "")
            {
                // This parse uses the current culture's number format, whereas the required double
                // overload uses the invariant culture.
                if (!double.TryParse(valueString, out value))
                {
                    string messageString = "Attribute({0}={1}) found at line {2} in file {3} is not valid.";
                    string message = String.Format(messageString,
                        key, valueString, _lineNumber, _pathName);
                    throw new Exception(message);
                }
            }
            else
            {
                value = defaultValue;
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out int value, int minValue, int maxValue)
        {
            // Reuses the required overload, so a missing or unparsable value throws before the
            // range check runs.
            RetrieveValue(key, out value);
            // Bounds are inclusive: with min 1 and max 10, values 1 and 10 pass and 11 throws.
            if (value < minValue || value > maxValue)
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is outside the range of {4} to {5}.";
                string message = String.Format(messageString,
                    key, value, _lineNumber, _pathName, minValue, maxValue);
                throw new Exception(message);
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out double value, double minValue, double maxValue)
        {
            RetrieveValue(key, out value);
            if (value < minValue || value > maxValue)
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is outside the range of {4} to {5}.";
                string message = String.Format(messageString,
                    key, value, _lineNumber, _pathName, minValue, maxValue);
                throw new Exception(message);
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out int value,
            int defaultValue, int minValue, int maxValue)
        {
            // The default must itself lie in range, so the range check below cannot reject it when
            // the key is missing; a default outside the range fails the trace assertion instead.
            Trace.Assert(defaultValue >= minValue && defaultValue <= maxValue);
            // A missing or empty attribute becomes the default before the check; a present value
            // is parsed and range-checked, e.g. default 5, range 0 to 10, value "12" throws.
            RetrieveValue(key, out value, defaultValue);
            if (value < minValue || value > maxValue)
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is outside the range of {4} to {5}.";
                string message = String.Format(messageString,
                    key, value, _lineNumber, _pathName, minValue, maxValue);
                throw new Exception(message);
            }
        }

        //---------------------------------------------------------------------
        public void RetrieveValue(string key, out double value,
            double defaultValue, double minValue, double maxValue)
        {
            Trace.Assert(defaultValue >= minValue && defaultValue <= maxValue);
            // Same order for doubles: default substitution, current-culture parse of a present
            // value, then the inclusive range test.
            RetrieveValue(key, out value, defaultValue);
            if (value < minValue || value > maxValue)
            {
                string messageString = "Attribute({0}={1}) found at line {2} in file {3} is outside the range of {4} to {5}.";
                string message = String.Format(messageString,
                    key, value, _lineNumber, _pathName, minValue, maxValue);
                throw new Exception(message);
            }
        }
    }

}
