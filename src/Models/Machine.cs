/*
 * Describes one attendance device: the IpAddress and Port that Essl connects to, its type, and
 * timestamps such as PunchesClearedAt. The DisplayName attributes give the labels that data
 * binding, such as grid column headers, reads.
 */
using System.ComponentModel;

namespace AttendProLite.Models
{
    class Machine
    {
        [DisplayName("ID")]
        public int Id { get; set; }
        [DisplayName("IP ADDRESS")]
        public string IpAddress { get; set; }
        [DisplayName("PORT")]
        public int Port { get; set; }
        [DisplayName("MACHINE TYPE")]
        public string Type { get; set; }
        [DisplayName("PUNCHES FETCHED AT")]
        public System.DateTime PunchesFetchedAt { get; set; }
        [DisplayName("PUNCHES CLEARED AT")]
        public System.DateTime PunchesClearedAt { get; set; }
        [DisplayName("CREATED AT")]
        public System.DateTime CreatedAt { get; set; }
        [DisplayName("UPDATED AT")]
        public System.DateTime UpdatedAt { get; set; }
    }
}
