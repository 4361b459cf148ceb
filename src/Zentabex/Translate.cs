/*
 * One translation entry: a key mapped to a dictionary from language name to text.
 */
using System;
using System.Collections.Generic;

namespace Zentabex
{
    [Serializable]
    public class Translate
    {
        public string key;

        public Dictionary<string, string> translation = new Dictionary<string, string>();

        public Translate(string key, Dictionary<string, string> translation)
        {
            this.key = key;
            // Replaces the default empty dictionary, so passing null leaves translation null.
            this.translation = translation;
        }
    }
}
