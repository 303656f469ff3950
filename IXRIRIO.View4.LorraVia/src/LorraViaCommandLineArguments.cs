/*
 * Turns the host process arguments into add-on options. Parse takes the first argument that
 * mentions /LorraVia and strips the "/LorraVia:" prefix. It splits the rest on semicolons and
 * reads each part as a key-value pair. Keys must equal the property names IsLaunchedByModuleChange
 * or SerialNumber, and any other key throws ArgumentException. ToString writes the two properties
 * back out in the same /LorraVia:first;second layout.
 */
using System;
using System.Runtime.CompilerServices;
using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// Options passed on the host command line as a single /LorraVia argument.
    /// </summary>
    public class LorraViaCommandLineArguments
    {
        public bool IsLaunchedByModuleChange { get; }
        public string SerialNumber { get; }

        /// <summary>
        /// A serial number is required. Parse therefore throws when the /LorraVia argument carries
        /// no SerialNumber entry.
        /// </summary>
        public LorraViaCommandLineArguments(string a_serialNumber, bool a_isLaunchedByAutomaticModuleChange)
        {
            // A serial made only of whitespace is rejected just like null or empty.
            if (string.IsNullOrWhiteSpace(a_serialNumber))
            {
                throw new ArgumentNullException($"The serial number may not be null or empty!");
            }

            this.SerialNumber = a_serialNumber;
            this.IsLaunchedByModuleChange = a_isLaunchedByAutomaticModuleChange;
        }

        public static LorraViaCommandLineArguments Parse(string[] a_commandLineArguments)
        {
            if (a_commandLineArguments != null)
            {
                foreach (var commandLineCommand in a_commandLineArguments)
                {
                    // The first argument that contains /LorraVia anywhere is used, and any later
                    // ones are ignored.
                    if (commandLineCommand.Contains("/LorraVia"))
                    {
                        // RemoveEmptyEntries drops empty parts, so "/LorraVia:A;;B;" yields only
                        // "A" and "B".
                        var parameters = commandLineCommand.Replace("/LorraVia:", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                        var isLaunchedByModuleChange = false;
                        var serialNumber = string.Empty;

                        foreach (var parameter in parameters)
                        {
                            var keyValuePair = CStringKeyValuePair.parse(parameter);
                            // Keys are compared case-sensitively against the nameof strings.
                            switch (keyValuePair.key)
                            {
                                case nameof(IsLaunchedByModuleChange):
                                    // A value that bool.TryParse cannot read leaves the flag at
                                    // false instead of throwing.
                                    if (bool.TryParse(keyValuePair.value, out var isLaunchedByModuleChangeValue))
                                    {
                                        isLaunchedByModuleChange = isLaunchedByModuleChangeValue;
                                    }
                                    break;
                                case nameof(SerialNumber):
                                    // If SerialNumber appears more than once, the last value wins.
                                    serialNumber = keyValuePair.value;
                                    break;
                                default:
                                    throw new ArgumentException($"The argument \"{keyValuePair.key}\" is not supported by the {nameof(LorraVia)}!");
                            }
                        }

                        // With no SerialNumber entry, serialNumber is still string.Empty here, and
                        // the constructor rejects it.
                        return new LorraViaCommandLineArguments(serialNumber, isLaunchedByModuleChange);
                    }
                }
            }
            // Null input, or no argument containing /LorraVia, gives null.
            return null;
        }

        public override string ToString() => $"/{nameof(LorraVia)}:{new CStringKeyValuePair(nameof(SerialNumber), SerialNumber)};{new CStringKeyValuePair(nameof(IsLaunchedByModuleChange), IsLaunchedByModuleChange.ToString())}";
    }
}
