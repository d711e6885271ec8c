/*
 * Holds the updater's command-line arguments, which the CommandLine library fills from the
 * attributed properties; name, address, path and process id are required. The version arrives as
 * text and is exposed as a Version, which falls back to 1.0 when the text cannot be parsed.
 */
using System;
using CommandLine;

namespace Updater.Classes
{
    public class CommandLineOptions
    {
        [Option('n', "name", Required = true)]
        public string ApplicationName { get; set; }

        [Option('a', "address", Required = true)]
        public string Address { get; set; }

        [Option('p', "path", Required = true)]
        public string Path { get; set; }

        [Option('i', "id", Required = true)]
        public int ProcessId { get; set; }

        [Option('v', "version")]
        public string VersionPlain { get; set;}
        public Version Version
        {
            get
            {
                // Version.Parse throws on null or malformed text, such as a missing -v option or
                // "1.x", so any such failure yields 1.0 instead.
                try
                {
                    return Version.Parse(VersionPlain);
                }
                catch (Exception)
                {
                    return new Version(1,0);
                }

            }
        }

        [Option('t', "test")]
        public bool IsTest { get; set; }

        [Option('h', "history")]
        public string UpdateHistory { get; set; }

        [Option('c', "checkpath")]
        public string AutoUpdateCheckPath { get; set; }

    }
}
