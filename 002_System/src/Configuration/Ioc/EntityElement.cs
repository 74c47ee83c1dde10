/*
 * Configuration element whose only attribute, the required "type", serves as its key within an
 * element collection and is what ToString returns.
 */
namespace System.Configuration.Ioc
{
    public class EntityElement : ConfigurationElement
    {
        public EntityElement() { }

        [ConfigurationProperty("type", IsKey = true, IsRequired = true)]
        public string Type
        {
            get
            {
                return (string)base["type"];
            }
            set
            {
                base["type"] = value;
            }
        }

        public override string ToString()
        {
            return this.Type;
        }
    }
}
