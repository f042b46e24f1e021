/*
 * One enrolled person keyed by BiometricId. Device reads fill only that ID, and Name and the
 * identifiable pair are set later by PersonManager's update.
 */
using System.ComponentModel;

namespace AttendProLite.Models
{
    class Person
    {
        [DisplayName("BIOMETRIC ID")]
        public int BiometricId { get; set; }
        [DisplayName("NAME")]
        public string Name { get; set; }
        [DisplayName("IDENTIFIABLE TYPE")]
        public string IdentifyableType { get; set; }
        [DisplayName("IDENTIFIABLE ID")]
        public int IdentifyableId { get; set; }
    }
}
