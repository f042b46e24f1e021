/*
 * Value types whose property names are serialized verbatim as the JSON keys of the lecture, exam
 * and punch posts. Each struct ending in Data wraps its body under one root key: exam, attendance
 * or punches.
 */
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
        /// <summary>
        /// A default instance of this struct serializes this list as null.
        /// </summary>
        public List<TalvivioExamAttendaceAttribute> exam_results_attributes { get; set; }
    }

    struct TalvivioExamAttendaceAttribute
    {
        /// <summary>
        /// Filled from ScheduleStudent.ExamResultId.
        /// </summary>
        public int id { get; set; }
        public int s_id { get; set; }
        public int student_id { get; set; }
        public bool is_absent { get; set; }
        public bool is_biometric { get; set; }
        public bool on_leave { get; set; }
        /// <summary>
        /// Exam rows send the remark under remark, while lecture rows send it under notes.
        /// </summary>
        public String remark { get; set; }

    }

    struct TalvivioLectureAttandaceData
    {
        public TalvivioLectureAttendance attendance { get; set; }
    }

    struct TalvivioLectureAttendance
    {
        public int lecture_id { get; set; }
        public bool is_biometric { get; set; }
        public int schedule_id { get; set; }
        public List<TalvivioStudentAttendanceAttribute> student_attendances_attributes { get; set; }
    }

    struct TalvivioStudentAttendanceAttribute
    {
        public bool is_biometric { get; set; }
        public int s_id { get; set; }
        public int student_id { get; set; }
        public bool is_absent { get; set; }
        public bool on_leave { get; set; }
        public String notes { get; set; }
    }

    struct TalvivioPunch
    {
        public int sid { get; set; }
        public String status { get; set; }
        /// <summary>
        /// Serialized in the yyyy-MM-dd HH:mm:ss format that PostPunches sets on its converter.
        /// </summary>
        public DateTime punched_at { get; set; }
        public Boolean is_valid { get; set; }
    }

    struct TalvivioPunchData
    {
        public List<TalvivioPunch> punches { get; set; }
    }
}
