/*
 * Exposes the entry assembly's GuidAttribute value as a string, which Launcher uses as the
 * single-instance key and App passes to the updater.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace AlraNor
{
    public static class ProgramInfo
    {
        #region Properties
        /// <summary>
        /// Assembly (Product) GUID.
        /// </summary>
        public static string AssemblyGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read from the entry assembly, so the value belongs to the launched executable;
                // an assembly without the attribute yields an empty string.
                var attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
                if (attributes.Length == 0)
                    return string.Empty;
                return ((GuidAttribute)attributes[0]).Value;
            }
        }

        #endregion
    }
}
