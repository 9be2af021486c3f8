/*
 * Turns command-line arguments into a dictionary of keys and values. An argument without "="
 * becomes a key with a null value, and key=value becomes a pair with quotes trimmed from both
 * sides. A value that opens a quote without closing it is gathered across the following arguments,
 * joined by single spaces, until one ends with a quote. A repeated key keeps its last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AbMediaPlayer2.Helper
{
    public class DictionaryHelper
    {
        public static Dictionary<string, string> CommandLineArgsToDictionary(string[] args, List<string> possibleCommandLineArgKeys)
        {
            Dictionary<string, string> inputDictionary = new Dictionary<string, string>();
            // While helperValue is non-empty a quoted value is open, and every following argument,
            // even one holding "=", is appended to it.
            string helperValue = string.Empty;
            // Holds the key of the open quoted value until its closing argument arrives.
            string helperKey = string.Empty;

            foreach (string commandLineArg in args)
            {
                try
                {
                    // Null or empty arguments are skipped.
                    if (!string.IsNullOrEmpty(commandLineArg))
                    {
                        // An arg without "=" is a plain key, unless a quoted value is open, which
                        // it then continues.
                        if (string.IsNullOrEmpty(helperValue) && !commandLineArg.Contains("="))
                        {
                            // Plain keys are neither trimmed nor lower-cased.
                            if (inputDictionary.ContainsKey(commandLineArg))
                            {
                                inputDictionary.Remove(commandLineArg);
                            }
                            inputDictionary.Add(commandLineArg, null);
                            continue;
                        }

                        if (string.IsNullOrEmpty(helperValue))
                        {
                            var parts = commandLineArg.Split('=');
                            string key = parts[0];

                            string value = parts[1];
                            // A value such as "x" that starts and ends with a quote is complete in
                            // one argument and goes through the trimming path below.
                            if (value.StartsWith("\"") && !value.EndsWith("\""))
                            {
                                helperValue = value;

                                // The list is checked with the lower-cased key, so only lower-case
                                // entries can match.
                                if (possibleCommandLineArgKeys.Contains(key.ToLower()))
                                {
                                    key = key.ToLower();
                                }

                                helperKey = key;
                                continue;
                            }

                            // Quotes are trimmed from the key too, so "a"=b gives key a.
                            key = key.Trim('\"');
                            // For example, with "mode" in the list, Mode=Fast is stored as mode
                            // with value Fast, while Other=Fast keeps its case.
                            if (possibleCommandLineArgKeys.Contains(key.ToLower()))
                            {
                                key = key.ToLower();
                            }

                            value = value.Trim('\"');
                            // Removing first lets a later argument overwrite an earlier one
                            // instead of throwing on a duplicate key.
                            if (inputDictionary.ContainsKey(key))
                            {
                                inputDictionary.Remove(key);
                            }

                            inputDictionary.Add(key, value);
                        }
                        else
                        {
                            // The open quote closes here. For example, the arguments name="My, Big
                            // and File" give name="My Big File".
                            if (commandLineArg.EndsWith("\""))
                            {
                                var value = string.Format("{0} {1}", helperValue, commandLineArg);

                                var key = helperKey.Trim('\"');
                                if (inputDictionary.ContainsKey(key))
                                {
                                    inputDictionary.Remove(key);
                                }

                                inputDictionary.Add(key, value.Trim('\"'));
                                helperKey = string.Empty;
                                helperValue = string.Empty;
                                continue;
                            }
                            else
                            {
                                helperValue = string.Format("{0} {1}", helperValue, commandLineArg);
                                continue;
                            }
                        }

                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // A quoted value still open after the last argument is never added, so its key is
            // absent from the result.
            return inputDictionary;
        }
    }
}
