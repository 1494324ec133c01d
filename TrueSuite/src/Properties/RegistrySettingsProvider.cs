/*
 * GetPropertyValues opens the key read-only and gives each requested setting the stored registry
 * value as its serialized form, or leaves it unset. SetPropertyValues opens or creates the key. It
 * writes only changed user-scoped values and deletes a value whose serialized form is null.
 */
using System.Collections.Specialized;
using System.Configuration;
using Microsoft.Win32;

namespace TrueSuite.Properties
{
    /// <summary>
    /// Keeps settings as values of HKEY_CURRENT_USER\Software\RenviNia\TrueSuite. A setting with
    /// no value there has its default.
    /// </summary>
    public class RegistrySettingsProvider : SettingsProvider
    {
        private const string KeyPath = @"Software\RenviNia\TrueSuite";

        public override string ApplicationName
        {
            get { return "TrueSuite"; }
            // The assigned name is ignored, so the provider always reports the same one.
            set { }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize throws on an empty name, so a fallback name is supplied.
            base.Initialize(string.IsNullOrEmpty(name) ? "RegistrySettingsProvider" : name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            // OpenSubKey gives null when the key does not exist yet. Every setting then keeps its
            // default.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                foreach (SettingsProperty property in collection)
                {
                    SettingsPropertyValue value = new SettingsPropertyValue(property);
                    object stored = key == null ? null : key.GetValue(property.Name);
                    if (stored != null)
                    {
                        // The settings base deserializes this raw registry value into the
                        // property's type on first read.
                        value.SerializedValue = stored;
                    }
                    // Freshly loaded values count as unchanged, so saving right after loading
                    // writes nothing.
                    value.IsDirty = false;
                    values.Add(value);
                }
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                foreach (SettingsPropertyValue value in collection)
                {
                    // Only changed user-scoped settings are written; application-scoped ones are
                    // read-only.
                    if (!value.IsDirty || value.Property.Attributes[typeof(UserScopedSettingAttribute)] == null)
                    {
                        continue;
                    }
                    object serialized = value.SerializedValue;
                    if (serialized == null)
                    {
                        // The false argument means a value that is already missing throws no
                        // error. Once deleted, the setting reads back as its default.
                        key.DeleteValue(value.Name, false);
                    }
                    else
                    {
                        key.SetValue(value.Name, serialized);
                    }
                    // Cleared so a later save skips this value until it changes again.
                    value.IsDirty = false;
                }
            }
        }
    }
}
