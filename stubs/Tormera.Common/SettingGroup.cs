// Stand-in for Tormera.Common's SettingGroup (the maker's shared library, not served): the
// "Key:value;Key:value" connection data that channels and settings controls read and write.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tormera.Common
{
    public class SettingGroup
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly char _keySeparator = ':';
        private readonly char _pairSeparator = ';';

        public SettingGroup()
        {
        }

        /// <summary>
        /// Reads "Key:value;Key:value". Each pair is split at its first key separator, so a value
        /// may hold the separator itself ("Host:::1"). A pair without one throws ArgumentException.
        /// </summary>
        public SettingGroup(string text, char keySeparator, char pairSeparator)
        {
            _keySeparator = keySeparator;
            _pairSeparator = pairSeparator;
            if (string.IsNullOrEmpty(text)) return;

            foreach (var pair in text.Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf(keySeparator);
                if (at < 0) throw new ArgumentException("Setting '" + pair + "' has no key separator.", "text");
                _values[pair.Substring(0, at)] = pair.Substring(at + 1);
            }
        }

        /// <summary>
        /// Null for a key that is not there.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
            set { _values[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        /// <summary>
        /// The form the constructor reads.
        /// </summary>
        public override string ToString()
        {
            return string.Join(_pairSeparator.ToString(), _values.Select(p => p.Key + _keySeparator + p.Value));
        }
    }
}
