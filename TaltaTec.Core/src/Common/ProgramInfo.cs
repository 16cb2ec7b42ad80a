/*
 * Reads identity metadata from the entry assembly through reflection: its GuidAttribute value, and
 * its title, which falls back to the assembly file name when no title or an empty title is set.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;


namespace TaltaTec.Common
{
    /// <summary>
    /// Utilities for dealing with Assemblies and Program Information
    /// </summary>
    public static class ProgramInfo
    {
        /// <summary>
        /// Program Guid (GuidAttribute)
        /// </summary>
        public static string AssemblyGuid
        {
            get
            {
                var attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
                // Only the first matching attribute is used. An assembly without a GuidAttribute
                // gives an empty string instead of throwing.
                return attributes.Length == 0 ? string.Empty : ((GuidAttribute) attributes[0]).Value;
            }
        }

        /// <summary>
        /// Program Title (AssemblyTitleAttribute)
        /// </summary>
        public static string AssemblyTitle
        {
            get
            {
                var attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);

                if (attributes.Length > 0)
                {
                    var titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // An empty title counts as missing, so it falls through to the file-name
                    // fallback.
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }

                // For example, a code base ending in "Tool.exe" gives "Tool".
                return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
            }
        }
    }
}
