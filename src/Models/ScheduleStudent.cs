/*
 * Links one person, by BiometricId, to a schedule by ScheduleId, with presence, leave, an exam
 * result ID and a free-text remark.
 */
namespace AttendProLite.Models
{
    class ScheduleStudent
    {
        public int Id { get; set; }
        public int BiometricId { get; set; }
        public int ScheduleId { get; set; }
        public bool IsPresent { get; set; }
        public int ExamResultId { get; set; }
        public bool OnLeave { get; set; }
        public string Remark { get; set; }
    }
}
