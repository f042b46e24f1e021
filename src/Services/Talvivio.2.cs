using System;
using System.Collections.Generic;

namespace AttendProLite.Services
{
    struct TalvivioExamAttendaceData
    {
        public TalvivioExamAttendance exam { get; set; }
    }

    struct TalvivioExamAttendance
    {
        public int exam_subject_id { get; set; }
        public bool is_biometric { get; set; }
        public List<TalvivioExamAttendaceAttribute> exam_results_attributes { get; set; }
    }

    struct TalvivioExamAttendaceAttribute
    {
        public int id { get; set; }
        public int s_id { get; set; }
        public int student_id { get; set; }
        public bool is_absent { get; set; }
        public bool is_biometric { get; set; }
        public bool on_leave { get; set; }
        public String remark { get; set; }

    }

    struct TalvivioPunch
    {
        public int sid { get; set; }
        public String status { get; set; }
        public DateTime punched_at { get; set; }
        public Boolean is_valid { get; set; }
    }

    struct TalvivioPunchData
    {
        public List<TalvivioPunch> punches { get; set; }
    }
}
