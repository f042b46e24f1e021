/*
 * One attendance record from a device. Essl's readers set only BiometricId and PunchedAt, so the
 * name, person type, sync and validity fields keep their defaults unless other code sets them.
 * SynchronizedAt is nullable, so a punch that has not been synchronized can carry no time.
 */
using System.ComponentModel;

namespace AttendProLite.Models
{
    class Punch
    {
        [DisplayName("ID")]
        public int Id { get; set; }
        [DisplayName("BIOMETRIC ID")]
        public int BiometricId { get; set; }
        [DisplayName("NAME")]
        public string Name { get; set; }
        [DisplayName("PERSON")]
        public string PersonType { get; set; }
        [DisplayName("PUNCHED AT")]
        public System.DateTime PunchedAt { get; set; }
        [DisplayName("PUNCHED TYPE")]
        public string PunchType { get; set; }
        [DisplayName("SYNCHRONIZED?")]
        public bool IsSynchronized { get; set; }
        [DisplayName("SYNCHRONIZED AT")]
        public System.Nullable<System.DateTime> SynchronizedAt { get; set; }
        [DisplayName("VALID?")]
        public bool IsValid { get; set; }
        [DisplayName("CREATED AT")]
        public System.DateTime CreatedAt { get; set; }
        [DisplayName("UPDATED AT")]
        public System.DateTime UpdatedAt { get; set; }
    }
}
