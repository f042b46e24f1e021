/*
 * A scheduled session for an owner given by SchedulableType and SchedulableId, with its date,
 * start and end times, and flags for marking and cancellation. ScheduleStudents holds the
 * per-student rows; as an auto-property without an initializer, it is null until something assigns
 * a list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace AttendProLite.Models
{
    class Schedule
    {
        [DisplayName("ID")]
        public int Id { get; set; }
        [DisplayName("SCHEDULE TYPE")]
        public string SchedulableType { get; set; }
        [DisplayName("SCHEDULE ID")]
        public int SchedulableId { get; set; }
        [DisplayName("SCHEDULE NAME")]
        public string ScheduleName { get; set; }
        [DisplayName("SCHEDULE DATE")]
        public System.DateTime ScheduleDate { get; set; }
        [DisplayName("START TIME")]
        public System.DateTime StartTime { get; set; }
        [DisplayName("END TIME")]
        public System.DateTime EndTime { get; set; }
        [DisplayName("MARKED?")]
        public bool IsMarked { get; set; }
        [DisplayName("CANCELLED?")]
        public bool IsCancelled { get; set; }
        [DisplayName("STATUS")]
        public string Status { get; set; }
        public List<ScheduleStudent> ScheduleStudents { get; set; }
    }
}
