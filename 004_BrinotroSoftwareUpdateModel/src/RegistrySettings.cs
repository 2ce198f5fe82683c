/*
 * Registry key entries carry hive, action and path; RegistryValueSettings adds a value's name,
 * data and type.
 */
namespace Brinotro.SoftwareUpdate.Model
{
    public class RegistrySettings
    {
        public RegistryHive Hive { get; set; }
        public RegistryAction Action { get; set; }
        public string KeyPath { get; set; }
    }

    public class RegistryValueSettings : RegistrySettings
    {
        public RegistryValueType ValueType { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
