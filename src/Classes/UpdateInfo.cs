/*
 * Data contract with a single flag, which is written as JSON for the auto-update-check setting.
 */
using System.Runtime.Serialization;

namespace Updater.Classes
{
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public bool IsAutoCheckEnabled { get; set; }
    }
}
