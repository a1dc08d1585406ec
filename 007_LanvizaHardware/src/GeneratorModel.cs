/*
 * Describes one generator model by its name plus flags for which exposure settings it lets the
 * user edit or set. DataContract makes it serializable, and ToString returns the name so lists can
 * show it directly.
 */
using System.Runtime.Serialization;

namespace Lanviza.Hardware
{
    [DataContract]
    public class GeneratorModel
    {
        /// <summary>
        /// Parameters run ma, ms, mas, which differs from the property order, so positional
        /// arguments in the wrong order silently swap capabilities.
        /// </summary>
        public GeneratorModel(string name, bool canEditMa, bool canEditMs, bool canEditMas, bool canSetBucky,
            bool canSetAec, bool canSetSmallLarge)
        {
            this.Name = name;
            this.CanEditMa = canEditMa;
            this.CanEditMs = canEditMs;
            this.CanEditMas = canEditMas;
            this.CanSetBucky = canSetBucky;
            this.CanSetAec = canSetAec;
            this.CanSetSmallLarge = canSetSmallLarge;
        }

        [DataMember]
        public bool CanEditMas { get; set; }

        [DataMember]
        public bool CanEditMa { get; set; }

        [DataMember]
        public bool CanEditMs { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool CanSetBucky { get; set; }

        [DataMember]
        public bool CanSetAec { get; set; }

        [DataMember]
        public bool CanSetSmallLarge { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
