using System;

namespace AlraNor.Common.Resources
{
    /// <summary>
    /// Looks up the application's texts in Properties/Resources.resx. A key without an entry is
    /// returned as it is.
    /// </summary>
    internal class CommonResourceManager
    {
        public static CommonResourceManager Instance { get; } = new CommonResourceManager();

        public string GetResourceString(string key)
        {
            return AlraNor.Properties.Resources.ResourceManager.GetString(key, AlraNor.Properties.Resources.Culture) ?? key;
        }

        /// <summary>
        /// The text whose key is the enum value's name.
        /// </summary>
        public string GetEnumResource(Enum value)
        {
            return GetResourceString(value.ToString());
        }
    }
}
