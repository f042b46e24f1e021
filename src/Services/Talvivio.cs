/*
 * Talks to a remote attendance backend over HTTP for the desktop app. It signs a user in to get a
 * token, lists branches, downloads a day's schedules and the people behind biometric ids, posts
 * lecture or exam attendance and punches, and checks for a newer release. Most calls build their
 * client through GetHttpClient, which reads the base address from app settings and sends the
 * Setting's token as a Bearer header, so the token from Authenticate has to be stored in Setting
 * first. Every request blocks on .Result, so callers wait on the calling thread, and several paths
 * show MessageBox dialogs directly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using AttendProLite.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Net.Http.Headers;
using System.Net;

namespace AttendProLite.Services
{
    /// <summary>
    /// Keeps no fields. Each request method except GetUpdatedAttendpro creates and disposes its own
    /// HttpClient, so an instance carries no state between calls.
    /// </summary>
    class Talvivio
    {
        /// <summary>
        /// Http Client which contains token and content type
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public HttpClient GetHttpClient(Setting setting)
        {
            // The caller owns the returned client and must dispose it; the methods here wrap it in
            // a using declaration.
            HttpClient client = new HttpClient();
            //Production
            client.BaseAddress = new Uri(ConfigurationManager.AppSettings["TalvivioBaseAddress"]);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Cache-Control", "no-cache, no-store, must-revalidate");
            client.DefaultRequestHeaders.Add("Pragma", "no-cache");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", setting.authToken);
            // This sets the process-wide protocol list, so it applies to every later connection
            // and not just to this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            return client;
        }

        /// <summary>
        /// Authenticate the User and returns AuthToken
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public User Authenticate(User user)
        {
            // Authenticate builds its own client instead of using GetHttpClient, so it sets the
            // protocol list itself.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            using (HttpClient client = new HttpClient())
            {
                // The token is cleared first so a failed sign-in leaves AuthToken empty rather
                // than stale; IsAuthenticated is only ever set to true here and never reset.
                user.AuthToken = "";
                var values = new List<KeyValuePair<string, string>>();
                values.Add(new KeyValuePair<string, string>("email", user.Email));
                values.Add(new KeyValuePair<string, string>("password", user.Password));
                values.Add(new KeyValuePair<string, string>("authenticate", "user"));

                // Credentials go out form-encoded, unlike the JSON bodies the attendance and punch
                // calls send.
                HttpContent content = new FormUrlEncodedContent(values);

                //Talvivio Backend Link
                using (HttpResponseMessage response = client.PostAsync(ConfigurationManager.AppSettings["TalvivioBaseAddress"] + "auth_user", content).Result)
                {
                    using (HttpContent httpContent = response.Content)
                    {
                        // The body is parsed, turned back into text and parsed again as an object,
                        // and this happens before the status is checked, so a body that is not a
                        // JSON object throws here on success and on failure alike.
                        string result = JsonConvert.DeserializeObject(httpContent.ReadAsStringAsync().Result).ToString();
                        JObject jobject = JObject.Parse(result);
                        if (response.IsSuccessStatusCode)
                        {
                            user.IsAuthenticated = true;
                            // A success response without auth_token throws a
                            // NullReferenceException at ToString.
                            user.AuthToken = jobject["auth_token"].ToString();
                        }
                        else
                        {
                            List<string> errors = new List<string>();
                            // On failure the body's errors array is shown as one dialog with one
                            // error per line, and the user comes back with IsAuthenticated
                            // unchanged.
                            foreach (var error in jobject["errors"])
                            {
                                string element = (string)error;
                                errors.Add(element);
                            }
                            MessageBox.Show(string.Join("\n", errors), "Errors");
                        }
                    }
                }
            }
            // Callers tell success from failure by IsAuthenticated, not by an exception.
            return user;
        }

        /// <summary>
        /// Returns Branches
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public List<Branch> GetBranches(Setting setting)
        {
            // A non-success status returns this empty list; network errors are not caught and
            // surface from .Result.
            List<Branch> branches = new List<Branch>();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            using (HttpClient client = new HttpClient())
            {
                // The raw token is sent as the whole Authorization value with no Bearer scheme,
                // unlike the header GetHttpClient builds.
                client.DefaultRequestHeaders.Add("Authorization", setting.authToken);
                using (HttpResponseMessage response = client.GetAsync(ConfigurationManager.AppSettings["TalvivioBaseAddress"] + "admins/branches").Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        HttpContent httpContent = response.Content;
                        string result = JsonConvert.DeserializeObject(httpContent.ReadAsStringAsync().Result).ToString();
                        JObject jobject = JObject.Parse(result);
                        // Branches are read from the data array of the response object, and only
                        // id and branch_title are kept.
                        foreach (var branch in jobject["data"])
                        {
                            Branch _branch = new Branch();
                            _branch.Id = Convert.ToInt32(branch["id"]);
                            _branch.Name = branch["branch_title"].ToString();
                            branches.Add(_branch);
                        }
                    }
                }
                return branches;
            }
        }

        /// <summary>
        /// Returns Schedules.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public List<Schedule> GetSchedules(DateTime dateTime, Setting setting)
        {
            List<Schedule> schedules = new List<Schedule>();
            Schedule schedule = null;
            using HttpClient client = GetHttpClient(setting);
            // For example, branchId 3 gives attendpro/branches/3/schedules?date= followed by the
            // day as yyyy-MM-dd. The invariant culture keeps the digits and dashes fixed whatever
            // the machine's locale.
            string url = @"attendpro/branches/" + setting.branchId.ToString()
                + "/schedules?date=" + dateTime.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            try
            {
                using HttpResponseMessage response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    string result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result).ToString();
                    // The response must be a top-level JSON array; an object body makes
                    // JArray.Parse throw, and the general catch below rethrows it.
                    JArray jarray = JArray.Parse(result);
                    Console.WriteLine(jarray);
                    foreach (var _schedule in jarray)
                    {
                        List<ScheduleStudent> students = new List<ScheduleStudent>();
                        schedule = new Schedule();
                        Console.WriteLine(_schedule);
                        schedule.Id = Convert.ToInt32(_schedule["id"]);
                        schedule.SchedulableType = _schedule["schedulable_type"].ToString();
                        schedule.SchedulableId = Convert.ToInt32(_schedule["schedulable_id"]);
                        schedule.ScheduleName = _schedule["schedule_name"].ToString();
                        schedule.ScheduleDate = Convert.ToDateTime(_schedule["schedule_date"]);
                        schedule.StartTime = Convert.ToDateTime(_schedule["start_time"]);
                        schedule.EndTime = Convert.ToDateTime(_schedule["end_time"]);
                        // A JSON true prints as "True", which Boolean.Parse accepts, while a
                        // missing key throws at ToString.
                        schedule.IsMarked = Boolean.Parse(_schedule["is_marked"].ToString());
                        schedule.IsCancelled = Boolean.Parse(_schedule["is_cancelled"].ToString());
                        foreach (var _schedule_student in _schedule["schedule_students"])
                        {
                            JObject scheduleStudent = (JObject)_schedule_student;
                            ScheduleStudent student = new ScheduleStudent();
                            // Copies the parent schedule's id onto each student row.
                            student.ScheduleId = schedule.Id;
                            student.Id = Convert.ToInt32(scheduleStudent["id"]);
                            // An empty s_id maps to biometric id 0; a missing key throws instead.
                            student.BiometricId = scheduleStudent["s_id"].ToString() == "" ? 0 : Convert.ToInt32(scheduleStudent["s_id"]);
                            var exam_results_id = scheduleStudent["exam_results_id"];
                            // Lectures keep no exam result, so 0 is stored. For other types a
                            // missing exam_results_id key is a null object, which Convert.ToInt32
                            // also turns into 0.
                            if (schedule.SchedulableType == "Lecture")
                            {
                                student.ExamResultId = 0;
                            }
                            else
                            {
                                student.ExamResultId = Convert.ToInt32(exam_results_id);
                            }
                            student.OnLeave = Boolean.Parse(scheduleStudent["on_leave"].ToString());
                            var remark = scheduleStudent["remark"];
                            // Prefers remark and falls back to notes; if neither key exists,
                            // ToString on null throws.
                            student.Remark = remark != null ? scheduleStudent["remark"].ToString() : scheduleStudent["notes"].ToString();
                            students.Add(student);
                        }
                        schedule.ScheduleStudents = students;
                        schedules.Add(schedule);
                    }
                }
            }
            catch (AggregateException e) when (e.InnerException is HttpRequestException)
            {
                // A failed connection comes out of .Result wrapped in an AggregateException. The
                // user is told, then the exception is rethrown so callers still see it.
                MessageBox.Show("No internet available");
                throw;
            }
            catch (Exception e)
            {

                // Any other error, parse failures included, is logged and rethrown, so no partial
                // list is ever returned.
                Console.WriteLine("Talvivio#GetSchedules");
                Console.WriteLine(e.Message);
                throw;
            }
            return schedules;
        }

        /// <summary>
        /// Returns People.
        /// </summary>
        /// <param name="people"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public List<Person> GetPeople(List<Person> people, Setting setting)
        {
            List<Person> list = new List<Person>();
            Person _person = null;
            using HttpClient client = GetHttpClient(setting);
            string url = @"attendpro/branches/" + setting.branchId.ToString()
                + "/biometric_identities?";
            // Each requested person adds one query pair, so ids 7 and 9 give
            // biometric_identities?biometric_ids[]=7&biometric_ids[]=9& with the trailing & kept,
            // and an empty list sends no ids.
            foreach (Person requested in people)
            {
                url = url + "biometric_ids[]=" + requested.BiometricId.ToString() + "&";
            }
            try
            {
                using HttpResponseMessage response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    string result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result).ToString();
                    JArray jarray = JArray.Parse(result);
                    Console.WriteLine(jarray);
                    // The result follows the server's array, not the order or count of the
                    // request, so callers match by BiometricId.
                    foreach (var person in jarray)
                    {
                        _person = new Person();
                        _person.Name = Convert.ToString(person["fullname"]);
                        _person.BiometricId = Convert.ToInt32(person["biometric_id"]);
                        _person.IdentifyableId = Convert.ToInt32(person["identifiable_id"]);
                        _person.IdentifyableType = Convert.ToString(person["identifiable_type"]);
                        list.Add(_person);
                    }
                }
            }
            catch (Exception e)
            {

                // Exceptions are logged and rethrown, while a non-success status just yields an
                // empty list.
                Console.WriteLine("ERROR: {0}", e.Message);
                throw;
            }
            return list;
        }

        /// <summary>
        /// Marks Attendance (Lecture or Exam).
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public Boolean MarkAttendance(Schedule schedule, Setting setting)
        {
            Boolean marked = false;
            // Any SchedulableType other than Lecture, null included, is sent as an exam.
            marked = schedule.SchedulableType == "Lecture" ?
                MarkLectureAttendance(schedule, setting) : MarkExamAttendance(schedule, setting);
            return marked;
        }

        /// <summary>
        /// Marks Lecture Attendance.
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public Boolean MarkLectureAttendance(Schedule schedule, Setting setting)
        {
            Boolean marked = false;
            using HttpClient client = GetHttpClient(setting);
            string url = @"attendpro/branches/" + setting.branchId.ToString()
                + "/attendances";
            // The converter only affects DateTime members, and neither lecture payload struct has
            // one.
            var timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
            // Serializes to an attendance root holding lecture_id, is_biometric, schedule_id and
            // student_attendances_attributes.
            var lectureAttendance = new TalvivioLectureAttendance
            {
                lecture_id = schedule.SchedulableId,
                is_biometric = true,
                schedule_id = schedule.Id
            };
            List<TalvivioStudentAttendanceAttribute> attendanceAttributes = new List<TalvivioStudentAttendanceAttribute>();
            // ScheduleStudents must not be null; GetSchedules always sets it, to an empty list
            // when a schedule has no students.
            foreach (var scheduleStudent in schedule.ScheduleStudents)
            {
                TalvivioStudentAttendanceAttribute attribute = new TalvivioStudentAttendanceAttribute
                {
                    is_biometric = true,
                    s_id = scheduleStudent.BiometricId,
                    student_id = scheduleStudent.Id,
                    is_absent = !scheduleStudent.IsPresent,
                    on_leave = scheduleStudent.OnLeave,
                    notes = scheduleStudent.Remark
                };
                attendanceAttributes.Add(attribute);
            }
            lectureAttendance.student_attendances_attributes = attendanceAttributes;
            string postString = JsonConvert.SerializeObject(new TalvivioLectureAttandaceData { attendance = lectureAttendance }, Newtonsoft.Json.Formatting.None, timeConverter);
            HttpContent httpContent = new StringContent(postString, Encoding.UTF8, "application/json");
            try
            {
                using HttpResponseMessage response = client.PostAsync(url, httpContent).Result;
                // Only the status code decides the result; the response body is never read.
                marked = response.IsSuccessStatusCode;
            }
            catch
            {
                // Any exception, network failure included, becomes false rather than being thrown,
                // unlike GetSchedules.
                marked = false;
            }
            return marked;
        }

        /// <summary>
        /// Marks Exam Attendance.
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        private Boolean MarkExamAttendance(Schedule schedule, Setting setting)
        {
            Boolean marked = false;
            using HttpClient client = GetHttpClient(setting);
            string url = @"attendpro/branches/" + setting.branchId.ToString()
                + "/exams";
            var timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
            // The exam payload has no schedule id; each row instead carries in its id the
            // ExamResultId that GetSchedules captured.
            var examAttendance = new TalvivioExamAttendance
            {
                exam_subject_id = schedule.SchedulableId,
                is_biometric = true
            };
            List<TalvivioExamAttendaceAttribute> attendanceAttributes = new List<TalvivioExamAttendaceAttribute>();
            foreach (var scheduleStudent in schedule.ScheduleStudents)
            {
                TalvivioExamAttendaceAttribute attribute = new TalvivioExamAttendaceAttribute
                {
                    student_id = scheduleStudent.Id,
                    s_id = scheduleStudent.BiometricId,
                    id = scheduleStudent.ExamResultId,
                    is_absent = !scheduleStudent.IsPresent,
                    is_biometric = true,
                    on_leave = scheduleStudent.OnLeave,
                    remark = scheduleStudent.Remark
                };
                attendanceAttributes.Add(attribute);
            }
            examAttendance.exam_results_attributes = attendanceAttributes;
            string postString = JsonConvert.SerializeObject(new TalvivioExamAttendaceData { exam = examAttendance }, Newtonsoft.Json.Formatting.None, timeConverter);
            // Writes the whole serialized payload, remarks included, to the console.
            Console.WriteLine(postString);
            HttpContent httpContent = new StringContent(postString, Encoding.UTF8, "application/json");
            try
            {
                using HttpResponseMessage response = client.PostAsync(url, httpContent).Result;
                marked = response.IsSuccessStatusCode;
            }
            catch
            {
                marked = false;
            }
            return marked;
        }

        /// <summary>
        /// Posts Punches to Talvivio Server.
        /// </summary>
        /// <param name="punches"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public List<Punch> PostPunches(List<Punch> punches, Setting setting)
        {
            List<Punch> acceptedPunches = new List<Punch>();
            using HttpClient client = GetHttpClient(setting);
            string url = @"attendpro/branches/" + setting.branchId.ToString()
                + "/punches";
            var timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
            // Punch times are written as yyyy-MM-dd HH:mm:ss, with no fractional seconds and no
            // zone offset.
            timeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            var talvivioPunchData = new TalvivioPunchData();
            List<TalvivioPunch> talvivio_punches = new List<TalvivioPunch>();
            foreach (Punch punch in punches)
            {
                var classPunch = new TalvivioPunch
                {
                    sid = punch.BiometricId,
                    is_valid = punch.IsValid,
                    punched_at = punch.PunchedAt,
                    status = punch.PunchType
                };
                talvivio_punches.Add(classPunch);
            }
            talvivioPunchData.punches = talvivio_punches;
            // An empty punch list skips the request and returns an empty list.
            if (talvivio_punches.Count > 0)
            {
                string postString = JsonConvert.SerializeObject(talvivioPunchData, Newtonsoft.Json.Formatting.None, timeConverter);
                HttpContent httpContent = new StringContent(postString, Encoding.UTF8, "application/json");
                try
                {
                    using HttpResponseMessage response = client.PostAsync(url, httpContent).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result).ToString();
                        JArray jarray = JArray.Parse(result);
                        // Accepted punches are rebuilt from the server's reply, so callers get
                        // only what the server echoed back, not their own input objects.
                        foreach (var punch in jarray)
                        {
                            Punch _punch = new Punch();
                            _punch.BiometricId = Convert.ToInt32(punch["sid"]);
                            _punch.PunchType = Convert.ToString(punch["status"]);
                            _punch.PunchedAt = Convert.ToDateTime(punch["punched_at"]);
                            _punch.IsValid = Convert.ToBoolean(punch["is_valid"]);
                            acceptedPunches.Add(_punch);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged and not rethrown, so the caller receives whatever
                    // punches were parsed before the error, which can be none.
                    Console.WriteLine("FenlevioService#PostPunches");
                    Console.WriteLine(e.Message);
                }
            }
            return acceptedPunches;
        }

        /// <summary>
        /// Compares the server's current_version with this assembly's version and offers to open
        /// the download page when the server's is newer. The client must already have the base
        /// address, since versions is relative, and the caller keeps ownership of it.
        /// </summary>
        public void GetUpdatedAttendpro(HttpClient client, bool showIfUpToDate)
        {
            string url = @"versions";
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    // Members read through dynamic are resolved at run time. A missing
                    // current_version comes back null and makes new Version throw, which the
                    // general catch below absorbs.
                    dynamic result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                    string whatsNew = result.whats_new;
                    DateTime releasedDate = result.released_date;
                    string currentVersion = result.current_version;
                    Version latestVersion = new Version(currentVersion);
                    // The installed version is read from the assembly that holds FrmSettings.
                    Version installedVersion = typeof(FrmSettings).Assembly.GetName().Version;
                    int comparison = latestVersion.CompareTo(installedVersion);

                    if (comparison > 0)
                    {
                        var messageBox = MessageBox.Show("The new version has arrived " + latestVersion, "Updates", MessageBoxButtons.YesNo);
                        if (messageBox == DialogResult.Yes)
                        {
                            System.Console.WriteLine("version1 is greater");
                            String webpageaddress = "http://www.product-site.example//";

                            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo(webpageaddress);
                            System.Diagnostics.Process.Start(sInfo);
                        }
                    }
                    else if (comparison < 0)
                        Console.WriteLine("Current Application version is greater");
                    else
                    {
                        // showIfUpToDate lets a silent check stay quiet when the versions match;
                        // an installed build newer than the server's never shows a dialog.
                        if(showIfUpToDate == true)
                        {
                        MessageBox.Show("You have updated version");
                        }
                        System.Console.WriteLine("versions are equal");

                    }
                    Console.WriteLine("I AM IN RESPONSE");
                    Console.WriteLine("The version of the currently executing assembly is: {0}", typeof(FrmSettings).Assembly.GetName().Version);
                    Console.WriteLine(typeof(FrmSettings).Assembly.GetName().Version.GetType());
                }
            }
            catch (WebException)
            {
                MessageBox.Show("No internet available");
            }
            catch (Exception e)
            {
                // Any other error is only written to the console and is not rethrown.
                Console.WriteLine("I am in exception");
                Console.WriteLine("ERROR: {0}", e.Message);
                Console.WriteLine(e.Message);
            }
        }
    }
}
